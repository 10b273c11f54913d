/*
 * Lists license activation outcomes, with separate activated and expired states for product and
 * trial.
 */
namespace GrapeCity.Common
{
    internal enum ActivationState
    {
        NoLicense,
        InvalidLicense,
        ProductActivated,
        ProductExpired,
        TrialActivated,
        TrialExpired,
    }
}
