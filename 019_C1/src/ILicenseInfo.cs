/*
 * License information typed by product T, which must derive from LicensedProduct and have a
 * parameterless constructor. TryGetActivation hands back a state and a message through out
 * parameters.
 */
using System;
using System.Runtime.CompilerServices;
using GrapeCity.Common;

internal interface ILicenseInfo<out T> where T: LicensedProduct, new() {
    T Product { get; }
    ActivationState State { get; }
    string LicenseKey { get; }
    bool IsLicensed { get; }
    string CompanyName { get; }
    string LicenseeName { get; }
    string ProductKey { get; }
    string SerialNumber { get; }
    string ActivationCode { get; }
    bool IsTrial { get; }
    bool IsActivated { get; set; }
    bool IsExpired { get; }
    DateTime BaseDate { get; }
    int GetRemainingDays();
    void TryGetActivation(out ActivationState state, out string message);
}
