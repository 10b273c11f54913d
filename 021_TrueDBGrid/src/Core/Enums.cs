// Enumerations of the grid that its files use (the grid core was missing from the part).
namespace C1.Win.TrueDBGrid
{
    /// <summary>
    /// Members without explicit values number from 0 in declared order. The first member of each
    /// enum is therefore the default of an unset field.
    /// </summary>
    public enum AlignHorzEnum { General, Near, Center, Far, Justify }
    public enum AlignVertEnum { Top, Center, Bottom }
    // Numeric values match BackgroundPictureDrawModeEnum (Style stores one as the other).
    public enum AlignImageEnum { Center, Tile, Stretch, Fill }
    public enum BackgroundPictureDrawModeEnum { Center, Tile, Stretch, Fill }
    public enum AllowFiltering { Default, None }
    [System.Flags]
    public enum CellStyleFlag { NormalCell = 0, CurrentCell = 1, MarqueeRow = 2, UpdatedCell = 4, SelectedRow = 8, AllCells = 15 }
    /// <summary>
    /// NoMerge is an alias of None, both 0, so Free is 1 and Restricted is 2.
    /// </summary>
    public enum MergeEnum { None, NoMerge = None, Free, Restricted }
    /// <summary>
    /// Normal is 0, so an unset view kind reads as Normal.
    /// </summary>
    public enum DataViewEnum { Normal, Inverted, Form, GroupBy, MultipleLines, Hierarchical, MultipleLinesFixed }
    public enum DirectionAfterEnterEnum { MoveNone, MoveRight, MoveDown, MoveLeft, MoveUp }
    public enum FlatModeEnum { Standard, Flat, Popup, System }
    public enum ForeGroundPicturePositionEnum { Near, Far, LeftOfText, RightOfText, TopOfText, BottomOfText, PictureOnly, TextOnly }
    public enum GlyphType { StandardRow, CurrentRow, EditingRow, AddNewRow, HeaderRow, Collapsed, Expanded, ExpressionEditor, FilterButton }
    public enum GradientModeEnum { None, Horizontal, Vertical, ForwardDiagonal, BackwardDiagonal, Radial }
    public enum MarqueeEnum { DottedCellBorder, SolidCellBorder, HighlightCell, HighlightRow, HighlightRowRaiseCell, NoMarquee, FloatingEditor, DottedRowBorder }
    /// <summary>
    /// NotInGrid is 0, the value an unset hit-test result reads as.
    /// </summary>
    public enum PointAtEnum { NotInGrid, AtCaption, AtSplitHeader, AtSplitSizeBox, AtRowSelect, AtRowSize, AtColumnHeader, AtColumnFooter, AtColumnSize, AtDataArea, AtGroupArea, AtGroupHeader, AtFilterBar }
    public enum PresentationEnum { Normal, RadioButton, ComboBox, SortedComboBox, CheckBox }
    public enum RowSelectorEnum { AllRows, SelectedRows, CurrentRow }
    public enum RowSizingEnum { None, AllRows, IndividualRows }
    public enum RowTypeEnum { DataRow, AddNewRow, ExpandedGroupRow, CollapsedGroupRow, FooterRow }
    public enum ScrollBarEnum { Horizontal, Vertical }
    public enum SizeModeEnum { Scalable, Exact, NumberOfColumns }
    public enum SortDirEnum { None, Ascending, Descending }
    public enum TextWrapping { NoWrap, WrapWithOverflow }
    public enum AggregateEnum { None, Count, Sum, Average, Min, Max }
    public enum RelationState { None, Parent, Child }
    internal enum ConditionClearMode { Flag, Value }
}

namespace C1.Win.TrueDBGrid.Styles
{
    [System.Flags]
    public enum AttributeFlags
    {
        /// <summary>
        /// Each attribute has its own bit, doubling from BackColor (1) to MarqueeBorderColor
        /// (0x400000), so any set of attributes fits in one int. For example, BackColor with Font
        /// is 9.
        /// </summary>
        None = 0, BackColor = 1, ForeColor = 2, Opaque = 4, Font = 8, Trimming = 0x10, WrapText = 0x20,
        Margins = 0x40, Padding = 0x80, Border = 0x100, AlignHorz = 0x200, AlignVert = 0x400,
        AlignImage = 0x800, Spacing = 0x1000, BackgroundImage = 0x2000, ForegroundImage = 0x4000,
        ForegroundImagePos = 0x8000, Locked = 0x10000, CellCondition = 0x20000, Alpha = 0x40000,
        GammaCorrection = 0x80000, GradientMode = 0x100000, BackColor2 = 0x200000, MarqueeBorderColor = 0x400000
    }
    [System.Flags]
    public enum DrawCellFlags { None = 0, Background = 1, Border = 2, Content = 4, All = 7 }
    internal enum DrawFillMode { Normal, Hot, Pressed }
    public enum BorderTypeEnum { None, Flat, Raised, Inset, Groove, Fillet, Double }
}

// Edit state of a view (global, as the views name it global::EditState).
internal enum EditState { None, Idle = None, Pending, MovingColumn, SizingColumn, d, Selecting }

// File helpers' data kinds and results (global like FileAccessor).
internal enum FileDataType { FileDataTypeBoolean, FileDataTypeByte, FileDataTypeBytes, FileDataTypeChar, FileDataTypeChars, FileDataTypeDouble, FileDataTypeInt16, FileDataTypeInt32, FileDataTypeInt64, FileDataTypeSingle }
/// <summary>
/// ProcessingResultSuccess is 0, the default value of the type.
/// </summary>
internal enum FileProcessingResult { ProcessingResultSuccess, ProcessingResultFileNotFound, ProcessingResultFileOpenError }
