namespace C1.Win.FlexGrid
{
    /// <summary>
    /// File formats that allows to control how the exported data is separated into columns.
    /// </summary>
    public enum FileFormatEnum
    {
        /// <summary>
        /// Fields are separated by commas (default). 
        /// When saving, separator character is always comma.
        /// When loading, the existing separator character is used.
        /// </summary>
        TextComma = 0,
        /// <summary>
        /// Fields are separated by tabs.
        /// When saving, separator character is always comma.
        /// When loading, the existing separator character is used.
        /// </summary>
        TextTab = 1,
        /// <summary>
        /// Fields are separated by <b>Separator</b> character. It's always used when saving,
        /// and the existing character is used when loading. 
        /// </summary>
        TextCustom = 2,
        /// <summary>
        /// OpenXml format. Both xlsx and xlsm should work (actual formats is determined by extensions).
        /// </summary>
        Excel = 3
    }
}
