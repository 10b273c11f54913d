[System.ComponentModel.Browsable(false)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
static class ImportExportExtensionInfo
{
	public const string ExtensionName = "C1.Win.FlexGrid.ImportExport";
	public const string ExtensionDescription = "FlexGrid Import and Export extension methods for .NET";
}
