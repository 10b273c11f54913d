/// <summary>
/// Wraps a fixed key string as a License whose Dispose releases nothing.
/// </summary>
internal class StringLicense : System.ComponentModel.License
{
	string _key;
	public StringLicense(string key)
	{
		_key = key;
	}
	public override string LicenseKey
	{
		get
		{
			return _key;
		}
	}

	public override void Dispose()
	{
	}
}
