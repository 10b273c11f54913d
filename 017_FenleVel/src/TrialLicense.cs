/*
 * A placeholder license fixed in the TrialActivated state, with 30 days left and a matching
 * message, and no key, owner or machine data. Its null ProductKey makes LicenseFinder.IsCompatible
 * reject it. Because UsesBaseDate is false, ProductLicenseProvider never exits the process on it.
 */
using System;

internal sealed class TrialLicense<T> : ILicense<T> where T : ProductBase, new()
{
    private T data;
    private bool versionUpgrade;

    /// <summary>
    /// TrialActivated状態の<see cref="ILicense{T}"/>を生成します。
    /// </summary>
    /// <param name="data">TrialActivated状態の製品情報</param>
    public TrialLicense(T data)
    {
        this.data = data;
    }

    public T Product => this.data;

    public GrapeCity.Common.ActivationState State => GrapeCity.Common.ActivationState.TrialActivated;

    public string Message => "Trial License, Activated (30 days left)";

    public bool IsTrial => true;

    public string ProductKey => null;

    public string OwnerName => null;

    public string OwnerEmail => null;

    public string ProductHost => null;

    public string MachineName => null;

    public bool UsesBaseDate => false;

    public bool IsRuntimeCheckEnabled
    {
        get { return true; }
        // Assignments are ignored, and reads always return true.
        set { }
    }

    public bool IsActivated => false;

    public DateTime BaseDate => DateTime.MinValue;

    public int DaysLeft() => 30;

    public void GetState(out GrapeCity.Common.ActivationState state, out string message) {
        state = this.State;
        message = this.Message;
    }
}
