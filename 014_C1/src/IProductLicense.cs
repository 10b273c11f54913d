/*
 * Read-only license view except IsEnabled; covariant TProduct lets a derived-descriptor license
 * serve where a base one is expected.
 */
using System;

internal interface IProductLicense<out TProduct> where TProduct : ProductDescriptor, new()
{
	TProduct Product { get; }
	string ProductName { get; }
	bool IsTrial { get; }
	string LicenseKey { get; }
	string LicenseOwner { get; }
	string Edition { get; }
	bool IsActivated { get; }
	bool IsEnabled { get; set; }
	bool IsExpired { get; }
	DateTime BaseDate { get; }
}
