using System;

namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Flags that allow to control some unusual File Import/Export operations.
    /// To combine several flags use <b>|</b> operator.
    /// </summary>
    [Flags]
    public enum FileFlags
    {
        /// <summary>
        /// No special flags (default).
        /// </summary>
        None = 0,

        /// <summary>
        /// Include Fixed cells in export (by default they are not saved)
        /// </summary>
        IncludeFixedCells = 0x01,

        /// <summary>
        /// Export only visible cells.
        /// </summary>
        VisibleOnly = 0x02,

        /// <summary>
        /// Export only selected rows.
        /// </summary>
        SelectedRowsOnly = 0x04,

        /// <summary>
        /// Export as displayed (use
        /// data returned by <b>GetDataDisplay</b> rather than
        /// by <b>GetData</b>).
        /// </summary>
        AsDisplayed = 0x08,

        /// <summary>
        /// Export merged cells as merged in Excel (by default cells
        /// are saved unmerged).
        /// </summary>
        SaveMergedRanges = 0x10,

        /// <summary>
        /// Load merged ranges.
        /// </summary>
        LoadMergedRanges = 0x20,

        /// <summary>
        /// Load/save merged ranges.
        /// </summary>
        IncludeMergedRanges = SaveMergedRanges | LoadMergedRanges,

        /// <summary>
        /// Load all rows, don't freeze (same as setting frozen count to zero).
        /// </summary>
        NoFreezing = 0x40,

        /// <summary>
        /// Use new OpenXml format for saved files.
        /// </summary>
        OpenXml = 0x80,

        /// <summary>
        /// Export outline info (cells grouping).
        /// </summary>
        Outline = 0x100,

        /// <summary>
        /// Export only the rows that are not empty.
        /// </summary>
        ExcludeEmptyRows = 0x200,

        /// <summary>
        /// Export only the selected cell ranges.
        /// </summary>
        SelectedRangesOnly = 0x400,

        /// <summary>
        /// Export only the data without captions, row/column headers.
        /// </summary>
        DataOnly = 0x800,

        /// <summary>
        /// Load the data loading it columnwise instead of rowwise. 
        /// </summary>
        LoadAsTransposed = 0x1000,
    }
}
