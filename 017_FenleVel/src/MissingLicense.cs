/*
 * A placeholder license that always reports NoLicense with the message "No License". It has no
 * key, owner or machine data, zero days left and a minimum BaseDate. Its null ProductKey means
 * LicenseFinder.IsCompatible never accepts it.
 */
using System;
using GrapeCity.Common;

internal sealed class MissingLicense<T> : ILicense<T> where T : ProductBase, new()
{
    private T data;
    private bool versionUpgrade;

    /// <summary>
    /// NoLicense状態の<see cref="ILicense{T}"/>を生成します。
    /// </summary>
    /// <param name="data">製品情報</param>
    /// <param name="versionUpgrade">バージョンアップの有無</param>
    public MissingLicense(T data, bool versionUpgrade = false)
    {
        this.data = data;
        this.versionUpgrade = versionUpgrade;
    }

    public T Product => this.data;

    public ActivationState State => ActivationState.NoLicense;

    public string Message => "No License";

    public bool IsTrial => false;

    public string ProductKey => null;

    public string OwnerName => null;

    public string OwnerEmail => null;

    public string ProductHost => null;

    public string MachineName => null;

    public bool UsesBaseDate => false;

    /// <summary>
    /// Always reads true; assigned values are discarded.
    /// </summary>
    public bool IsRuntimeCheckEnabled
    {
        get { return true; }
        set { }
    }

    public bool IsActivated => false;

    public DateTime BaseDate => DateTime.MinValue;

    public int DaysLeft() => 0;

    public void GetState(out ActivationState state, out string message) {
        state = this.State;
        message = this.Message;
    }
}
