/*
 * Wraps a string as a ComponentModel License whose LicenseKey returns that string unchanged;
 * Dispose releases nothing.
 */
using System.ComponentModel;

internal class KeyLicense : License
{
    string str;
    public KeyLicense(string str)
    {
        this.str = str;
    }

    public override string LicenseKey { get { return this.str; } }

    public override void Dispose()
    {
        // do nothing.
    }
}
