/*
 * Declares two internal enums with no logic: a week tab style and an activation state.
 */
namespace C1.Win.Themes.Shared
{
    internal enum WeekTabStyle
    {
        Office2007,
        Office2016
    }
}

namespace GrapeCity.Common
{
    /// <summary>
    /// Product and trial each get an activated and an expired member.
    /// </summary>
    internal enum ActivationState
    {
        NoLicense,
        InvalidLicense,
        ProductActivated,
        ProductExpired,
        TrialActivated,
        TrialExpired
    }
}
