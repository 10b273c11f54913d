namespace GrapeCity.Common {
    /// <summary>
    /// Activation result; NoLicense is zero, so it is the default value. Expired and trial states
    /// are separate values that callers must check one by one.
    /// </summary>
    internal enum ActivationState
    {
        // Summary:
        //     No license present, don't hazzle with auto-activation.
        NoLicense,
        //
        // Summary:
        //     Present but invalid license.
        InvalidLicense,
        //
        // Summary:
        //     Activated valid license (evaluation or release).
        ProductActivated,
        //
        // Summary:
        //     Product expired or not valid for the current date.
        ProductExpired,
        //
        // Summary:
        //     Trial is activated but not past expiration date.
        TrialActivated,
        //
        // Summary:
        //     Trial expired and not yet activated.
        TrialExpired
    }
}
