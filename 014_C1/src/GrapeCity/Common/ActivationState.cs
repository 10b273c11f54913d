/*
 * License states, separating full and trial activation and their expiry.
 */
namespace GrapeCity.Common
{
	internal enum ActivationState { NoLicense, InvalidLicense, ProductActivated, ProductExpired, TrialActivated, TrialExpired }
}
