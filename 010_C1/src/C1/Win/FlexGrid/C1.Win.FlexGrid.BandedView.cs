namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Represents a band from a BandCollection.
    /// </summary>
    public interface IBand : System.ICloneable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the name of the band.
        /// </summary>
        string Name
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the caption of the band.
        /// </summary>
        string Caption
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the image of the band.
        /// </summary>
        System.Drawing.Image Image
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the row span of the band.
        /// </summary>
        int RowSpan
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the col span of the band.
        /// </summary>
        int ColSpan
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the value which determines whether the band is visible.
        /// </summary>
        bool Visible
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the name of the band in which this is collapsed.
        /// </summary>
        string CollapseTo
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the value which determines whether the band is collapsed.
        /// </summary>
        System.Boolean IsCollapsed
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the IBandCollection that contains the children of the current IBand object.
        /// </summary>
        IBandCollection Children
        {
            get;
        }
    }

    #region ** class IBandCollection
    /// <summary>
    /// Represents a collection of IBand objects in the IBandCollection.
    /// </summary>
    public interface IBandCollection : System.Collections.Generic.IList<IBand>, System.Collections.Specialized.INotifyCollectionChanged
    {
        /// <summary>
        /// An indexer that locates a IBand with the specified
        /// name in the collection.
        /// </summary>
        IBand this[string name] { get; }
        /// <summary>
        /// Creates a new instance of the Band class
        /// with the specified name and places it at the end of the collection.
        /// </summary>
        IBand Add(string name);
        /// <summary>
        /// Creates a new instance of the Band class
        /// with the specified name & caption and places it at the end of the collection.
        /// </summary>
        IBand Add(string name, string caption);
        /// <summary>
        /// Creates a new instance of the Band class
        /// for the specified column and places it at the end of the collection.
        /// </summary>
        IBand Add(C1.Win.FlexGrid.Column column);
        /// <summary>
        /// Adds the elements of the specified collection to the end of the IBand collection.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of the IBand collection.
        /// </param>
        void AddRange(System.Collections.Generic.IEnumerable<IBand> collection);

        /// <summary>
        ///  Adds the elements of string collection to the end of the IBand collection.
        /// </summary>
        /// <param name="childNames">
        /// The collection whose elemens should be added to the end of the IBand collection.
        /// </param>
        void AddRange(params string[] childNames);
    }
    #endregion
}
namespace C1.Win.Themes.Shared
{
    internal enum AlignHorzEnum
    {
        General,
        Near,
        Center,
        Far,
        Justify
    }
    internal enum AlignVertEnum
    {
        Top,
        Center,
        Bottom
    }
    internal enum BackgroundGradient
    {
        None,
        Automatic,
        Silver,
        Blue,
        Gold,
        Olive,
        Vista
    }
    internal enum BackgroundPictureDrawModeEnum
    {
        Center,
        Stretch,
        Tile,
        Fill
    }
    internal enum BorderType
    {
        None,
        Flat,
        Raised,
        Inset,
        Groove,
        Fillet,
        RaisedBevel,
        InsetBevel
    }
    internal enum ForegroundPicturePosition
    {
        Near,
        Far,
        LeftOfText,
        RightOfText,
        TopOfText,
        BottomOfText,
        PictureOnly,
        TextOnly
    }
    internal enum GroupTabStyle
    {
        FullWidth,
        Office2007,
        Office2016
    }
    internal interface IC1ThemeControl
    {
        void ThemeChanged(object theme);
    }
    /// <summary>
    /// Clip is zero, so a default value applies no scaling.
    /// </summary>
    internal enum ImageScaling
    {
        /// <summary>
        /// No scaling is made, picture dimensions are taken as is.
        /// </summary>
        Clip,
        /// <summary>
        /// Image is stretched out to fit the viewport.
        /// </summary>
        Stretch,
        /// <summary>
        /// Image is scaled into the viewport.
        /// </summary>
        Scale,
        Tile,
        TileStretch,
        TileStretchHorizontal,
        TileStretchVertical,
        Hide
    }
    internal enum ImageSetEnum
    {
        Classic,
        Flat,
        XP,
        XP2,
        XP3,
        Adobe,
        OsX,
        Original
    }
    internal enum Ribbon_ThemeColor
    {
        Azure,
        Blue,
        Green,
        Orange,
        Orchid,
        Red,
        Teal,
        Violet
    }
    internal enum Tile_ScrollBarStyle
    {
        Default,
        System,
        Windows11
    }
    internal enum TreeViewBorderStyleEnum
    {
        ColumnsHeaderOnly,
        None,
        ColumnsLineOnly,
        Full
    }
    internal enum TreeViewExpandButtonStyle
    {
        System,
        VS2015,
        Windows10,
        Windows11White,
        Windows11Black,
        Office365White,
        Office365Black
    }
    internal enum ThumbType
    {
        Rectangle,
        Rounded
    }
    internal enum ThemeVisualStyle
    {
        /// <summary>
        /// Uses custom images.
        /// </summary>
        Custom,

        /// <summary>
        /// Uses the current system visual style.
        /// </summary>
        System,

        Office2007Blue,

        Office2007Black,

        Office2007Silver,

        Office2010Blue,

        Office2010Black,

        Office2010Silver,

        Windows7,
        WinXPBlue,
        WinXPSilver,
        WinXPOlive,
        Royale,
        Yahoo,
        Aero,
        Office2003Blue,
        Office2003Olive,
        Office2003Silver,
        OfficeXP,
        Classic,
        WindowsXP,
    }
    internal enum Chart_AlignImageEnum
    {
        /// <summary>
        /// No big image.
        /// </summary>
        Hide,
        /// <summary>
        /// Aligns the image to the left.
        /// </summary>
        Left,
        /// <summary>
        /// Aligns the image to the right.
        /// </summary>
        Right,
        /// <summary>
        /// Aligns the image to the top.
        /// </summary>
        Top,
        /// <summary>
        /// Aligns the image to the bottom.
        /// </summary>
        Bottom,
        /// <summary>
        /// Aligns the image to the center.
        /// </summary>
        Center,
        /// <summary>
        /// Image is scaled into the viewport.
        /// </summary>
        Scale,
        /// <summary>
        /// Image is stretched out to fit the viewport.
        /// </summary>
        Stretch,
        Tile
    }
    /// <summary>
    /// Byte-backed, so it holds values 0 to 255; NotSet is 0 and is therefore the default of an
    /// uninitialized field.
    /// </summary>
    internal enum Alignment : byte
    {
        NotSet,
        Near,
        Far,
        Center,
        Spread
    }
    internal enum Chart_BorderStyleEnum
    {
        NotSet,
        None,
        Empty,
        Solid,
        Raised,
        Inset,
        RaisedBevel,
        InsetBevel,
        Groove,
        Fillet,
        Double,
        Dashed,
        Opaque
    }
    internal enum Chart_ColorGeneration
    {
        /// <summary>
        /// These two members are the only negative values; the named palettes count up from
        /// Standard at zero, so Office is 1 and Verve is 21. Adding a member before Verve shifts
        /// every later value, which matters wherever these values are stored as numbers.
        /// </summary>
        CopyCurrentToCustom = -2,
        Custom = -1,
        Standard = 0,
        Office,
        GrayScale,
        Apex,
        Aspect,
        Civic,
        Concourse,
        Equity,
        Flow,
        Foundry,
        Median,
        Metro,
        Module,
        Opulent,
        Oriel,
        Origin,
        Paper,
        Solstice,
        Technic,
        Trek,
        Urban,
        Verve
    }
    internal enum Chart_GradientStyleEnum
    {
        None,
        Horizontal,
        HorizontalCenter,
        Vertical,
        VerticalCenter,
        Diagonal,
        DiagonalCenter,
        DiagonalBack,
        DiagonalBackCenter,
        Radial,
        FromCenter
    }
    internal enum Chart_RotationEnum
    {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }
    internal enum C1GaugeBorderStyle
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }
    internal enum C1MapDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }
    internal enum C1MapGradientStyle
    {
        None,
        Horizontal,
        HorizontalCenter,
        Vertical,
        VerticalCenter,
        Diagonal,
        DiagonalCenter,
        DiagonalBack,
        DiagonalBackCenter,
        Radial,
        FromCenter
    }
    internal enum CheckBoxStyleEnum
    {
        System,
        Office2007Black,
        Office2007Blue,
        Office2007Silver,
        Office2010Black,
        Office2010Blue,
        Office2010Silver,
        Office2013,
        Windows10,
        Office365White,
        Office365Black
    }
    internal enum DataFilter_CaptionGlyphType
    {
        Default,
        Arrow
    }
    internal enum DataFilter_GlyphSize
    {
        Small,
        Medium,
        Large
    }
    internal enum Dock_SizeMode
    {
        Normal,
        Fit,
        FillToEnd
    }
    internal enum FlexChartPalette
    {
        Standard,
        Cocoa,
        Coral,
        Dark,
        Highcontrast,
        Light,
        Midnight,
        Modern,
        Organic,
        Slate,
        Zen,
        Cyborg,
        Superhero,
        Flatly,
        Darkly,
        Cerulean,
        /// <summary>
        /// Uses user-defined color sets.
        /// </summary>
        Custom
    }
    /// <summary>
    /// Byte-backed like the other Flex_ enums in this namespace, so no member may exceed 255.
    /// </summary>
    internal enum Flex_BorderAlign : byte
    {
        Inside,
        Center,
        Outside
    }
    internal enum Flex_BorderDirEnum : byte
    {
        Both,
        Horizontal,
        Vertical,
        BothDifferent
    }
    internal enum Flex_BorderStyleEnum : byte
    {
        None,
        Flat,
        Double,
        Raised,
        Inset,
        Groove,
        Fillet,
        Dotted
    }
    internal enum Flex_DisplayEnum : byte
    {
        TextOnly,
        ImageOnly,
        Overlay,
        Stack,
        None
    }
    internal enum Flex_FocusRectEnum : byte
    {
        None,
        Light,
        Heavy,
        Solid,
        Raised,
        Inset,
        Background
    }
    internal enum Flex_IconsStyle : byte
    {
        Default,
        Office365
    }
    internal enum Flex_MarqueeBorderMode : byte
    {
        None,
        CellRange
    }
    internal enum Flex_TextDirectionEnum : byte
    {
        Normal,
        Up,
        Down
    }
    /// <summary>
    /// These members are sequential values, not bit flags. Combining them with bitwise OR yields
    /// other members or unnamed values, not a union of styles.
    /// </summary>
    internal enum Flex_TreeStyleFlags : byte
    {
        None,
        Lines,
        Symbols,
        ButtonBar,
        Leaf,
        Columns,
        Complete,
        Simple,
        CompleteLeaf,
        SimpleLeaf,
        SimpleColumns,
        SimpleLeafColumns,
        SymbolsAndColumns,
        SymbolsAndBar
    }
    internal enum Flex_TextEffectEnum : byte
    {
        /// <summary>Flat look and no glare.</summary>
        Flat,
        /// <summary>Raised look.</summary>
        Raised,
        /// <summary>Inset look.</summary>
        Inset
    }
    internal enum Gantt_BarShape
    {
        None,
        ThickBar,
        TopBar,
        MiddleBar,
        BottomBar,
        TopLine,
        MiddleLine,
        BottomLine,
        Frame,
        HalfFrame
    }
    internal enum Gantt_HatchPattern
    {
        Empty,
        SolidBrush,
        Gradient,
        Percent25,
        Percent50,
        Percent70,
        ForwardDiagonal,
        BackwardDiagonal,
        DiagonalCross,
        Vertical,
        Horizontal,
        NarrowVertical,
        NarrowHorizontal,
        Confetti,
        ZigZag
    }
    internal enum Gantt_ProgressLineStyle
    {
        None, 
        Solid, 
        Dash, 
        Dot, 
        DashDot, 
        DashDotDot
    }
    internal enum Gantt_TaskProperty
    {
        None,
        Name,
        Mode,
        Calendar,
        Duration,
        DurationUnits,
        Start,
        Finish,
        PercentComplete,
        Deadline,
        ConstraintType,
        ConstraintDate,
        Predecessors,
        ResourceNames,
        Notes
    }
    internal enum GradientMode
    {
        /// <summary>
        /// No gradient is used.
        /// </summary>
        None,
        /// <summary>
        /// The gradient spans horizontally from left to right.
        /// </summary>
        Horizontal,
        /// <summary>
        /// The gradient spans vertically from top to down.
        /// </summary>
        Vertical,
        /// <summary>
        /// The gradient spans diagonally from top left to bottom right.
        /// </summary>
        DiagonalDown,
        /// <summary>
        /// The gradient spans diagonally from bottom left to top right.
        /// </summary>
        DiagonalUp,
        /// <summary>
        /// The gradient spans radially from center to periphery.
        /// </summary>
        Radial
    }
    internal enum LineStyle
    {
        None,
        Single,
        Double,
        Raised,
        Inset
    }
    internal enum PaletteType
    {
        /// <summary>
        /// The values are explicit and leave gaps, so 0, 1 and 4 name no member. Code that casts an
        /// int to this type can produce an unnamed value, and new members need explicit numbers
        /// that do not collide.
        /// </summary>
        Office2007 = 2,
        Office2010 = 3,
        Office2016 = 5,
        Office2016Dark = 6
    }
    internal enum RadialMenuTooltipPosition : byte
    {
        /// <summary>
        /// No tooltips are displayed.
        /// </summary>
        None,
        /// <summary>
        /// Tooltips are displayed on the left.
        /// </summary>
        Left,
        /// <summary>
        /// Tooltips are displayed on the top.
        /// </summary>
        Top,
        /// <summary>
        /// Tooltips are displayed on the right.
        /// </summary>
        Right,
        /// <summary>
        /// Tooltips are displayed on the bottom.
        /// </summary>
        Bottom
    }
    internal enum Ribbon365_ThemeLightness
    {
        /// <summary>
        /// The theme is colorful.
        /// </summary>
        Colorful,
        /// <summary>
        /// The theme is black.
        /// </summary>
        Black,
        /// <summary>
        /// The theme is dark gray.
        /// </summary>
        DarkGray,
        /// <summary>
        /// The theme is white.
        /// </summary>
        White
    }
    /// <summary>
    /// The explicit values match the implicit ones; they pin DarkGray as the default (zero) value.
    /// </summary>
    internal enum Ribbon_ThemeLightness
    {
        /// <summary>
        /// The theme has dark gray color.
        /// </summary>
        DarkGray = 0,
        /// <summary>
        /// The theme has light gray color.
        /// </summary>
        LightGray = 1,
        /// <summary>
        /// The theme has white color.
        /// </summary>
        White = 2
    }
    internal enum SelectionView
    {
        /// <summary>
        /// Uses the default selection view.
        /// </summary>
        Default,
        /// <summary>
        /// Uses the selection view which expands cell on the left and displays a bold line.
        /// </summary>
        LeftBorderLine
    }
    internal enum TabShape
    {
        Rectangle,
        Rounded,
        Sloping,
        Office365,
    }
    internal enum TextDirection : byte
    {
        Normal,
        Up,
        Down
    }
    internal enum WeekTabStyle
    {
        Office2007,
        Office2016
    }
}
namespace C1.Win.FlexGrid
{
    /// <summary>
    /// Default is zero, so an unset relation means bands are defined within the grid's columns.
    /// </summary>
    public enum BandsColumnsRelation
    {
        /// <summary>
        /// Bands are defined within FlexGrid's columns.
        /// </summary>
        Default,
        /// <summary>
        /// Bands are defined without creating corresponding FlexGrid's columns.
        /// </summary>
        Bands,        
        /// <summary>
        /// Both bands and corresponding FlexGrid's columns are defined, bands are displayed before columns.
        /// </summary>
        BandsBeforeColumns,
        /// <summary>
        /// Both bands and corresponding FlexGrid's columns are defined, columns are displayed before bands.
        /// </summary>
        ColumnsBeforeBands,
        BandsButBandCorrespondsColumn
    }
}
#if false // GrapeCity.Common.ActivationState is built once, in 003_C1
namespace GrapeCity.Common
{
    /// <summary>
    /// NoLicense is zero, so a default ActivationState reads as no license found.
    /// </summary>
    internal enum ActivationState
    {
        /// <summary>License not found.</summary>
        NoLicense,
        /// <summary>Invalid license.</summary>
        InvalidLicense,
        /// <summary>Product has been activated with designtime license.</summary>
        ProductActivated,
        /// <summary>Product has expired.</summary>
        ProductExpired,
        /// <summary>Product has been activated with trial license.</summary>
        TrialActivated,
        /// <summary>Product trial has expired.</summary>
        TrialExpired
    }
}
#endif

/// <summary>
/// TProduct is covariant and must be a cm with a public parameterless constructor, so an
/// ILicenseInfo of a derived product can be used where one of its base is expected.
/// </summary>
interface ILicenseInfo<out TProduct>
    where TProduct : C1.Util.Licensing.LicensedProduct, new()
{
    GrapeCity.Common.ActivationState State { get; }
    string LicenseKey { get; }
    string ProductName { get; }
    string Edition { get; }
    string Version { get; }
    string Owner { get; }
    string Company { get; }
    System.DateTime BaseDate { get; }
    bool IsLicensed { get; }
    bool IsTrial { get; }
    /// <summary>
    /// IsActivated is the only settable member; every other member of this interface is read-only.
    /// </summary>
    bool IsActivated { get; set; }
    bool IsExpired { get; }
    TProduct Product { get; }
    /// <summary>
    /// Returns an int count rather than a date, so callers compare it with zero instead of with
    /// BaseDate.
    /// </summary>
    int GetDaysRemaining();
    /// <summary>
    /// Both the state and the message come back through out parameters, so an implementation must
    /// assign both on every path.
    /// </summary>
    void GetActivationInfo(out GrapeCity.Common.ActivationState state, out string message);
}

enum SortMode
{
    None,
    Ascending,
    Descending,
}

enum ExportFormat
{
    Text,
    Html,
    Rtf,
    Csv,
    Pdf,
    Xml,
}

/// <summary>
/// Hidden from the designer property grid and from IntelliSense, while remaining usable in code.
/// </summary>
[System.ComponentModel.Browsable(false)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal static class BandedViewInfo
{
    /// <summary>
    /// The string has to match the fully qualified type name it refers to; renaming that namespace
    /// or type without updating this constant breaks lookups by name.
    /// </summary>
    public const string ViewTypeName = "C1.Win.FlexGrid.BandedView";
    public const string ViewDisplayName = "FlexGrid BandedView for .NET";
}

/// <summary>
/// A row group is itself a band node and holds child nodes, so layouts nest; disposing a group is
/// separate from disposing its children unless the implementation does both.
/// </summary>
interface IRowGroup : IBandNode, System.IDisposable
{
    System.Collections.Generic.IList<IBandNode> Children { get; }
}

/// <summary>
/// The extra base interfaces are already implied by IList of IBandNode; they are listed out but add
/// no members.
/// </summary>
interface IBandLayout : System.Collections.Generic.IList<IBandNode>, System.Collections.Generic.ICollection<IBandNode>, System.Collections.Generic.IEnumerable<IBandNode>, System.Collections.IEnumerable, System.IDisposable
{
    /// <summary>
    /// Grid rows the layout takes: the band header rows and the rows of the fields below them.
    /// </summary>
    int RowCount { get; }
    int ColumnCount { get; }
    int HeaderRowCount { get; }
    /// <summary>
    /// Rebuilds the layout from a band collection; RowCount, ColumnCount and HeaderRowCount reflect
    /// the last set bands.
    /// </summary>
    void SetBands(C1.Win.FlexGrid.IBandCollection bands);
    /// <summary>
    /// Moves every node by the given rows and columns; the offsets add up in OffsetRow and
    /// OffsetColumn.
    /// </summary>
    void Shift(int rowOffset, int colOffset);
    System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> GetHeaderFields();
    System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> GetDataFields();
    int OffsetRow { get; }
    int OffsetColumn { get; }
    C1.Win.FlexGrid.IBand FindBand(int row, int col);
    IBandNode FindInfo(C1.Win.FlexGrid.IBand band);
}

/// <summary>
/// Position of a node in the layout: Row and Column locate it in the grid, ColSpan is its width in
/// columns, and TotalRowSpan its height in rows together with its children.
/// </summary>
interface IBandNode : System.IDisposable
{
    int Level { get; }
    int ColSpan { get; }
    int TotalRowSpan { get; }
    bool IsVisible { get; }
    void Activate(int index);
    C1.Win.FlexGrid.IBand Band { get; }
    IRowGroup Parent { get; }
    int Row { get; }
    int Column { get; }
    int RowSpan { get; }
    void Shift(int rowOffset, int colOffset);
    C1.Win.FlexGrid.IBand FindBandAt(int row, int col);
    IBandNode FindInfo(C1.Win.FlexGrid.IBand band);
    System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> GetHeaders();
    System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> GetFields();
}

/// <summary>
/// Surface shared by anything that hosts bands on a grid.
/// </summary>
interface IBandContainer
{
    bool ShowBandHeaders { get; set; }
    bool ColumnContextMenuEnabled { get; set; }
    C1.Win.FlexGrid.IBandCollection Bands { get; }
    C1.Win.FlexGrid.BandsColumnsRelation BandsColumnsRelation { get; set; }
    C1.Win.FlexGrid.IBand FindBand(int row, int col);
    /// <summary>
    /// Null when the band has no position, so callers must check HasValue before reading the point.
    /// </summary>
    System.Nullable<System.Drawing.Point> FindBandPos(C1.Win.FlexGrid.IBand band);
    /// <summary>
    /// Both arguments default to zero, so a call with no arguments refreshes starting from the
    /// first row and column.
    /// </summary>
    void RefreshBandsInfo(int row = default(int), int col = default(int));
    /// <summary>
    /// Returns header fields first and data fields second, matching GetHeaderFields and
    /// GetDataFields of the layout.
    /// </summary>
    System.ValueTuple<System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>, System.Collections.Generic.IList<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>> GetHeaderAndFields(int row, int col);
    /// <summary>
    /// Bands form a tree through IBand.Children, and this walks one step up it.
    /// </summary>
    C1.Win.FlexGrid.IBand GetParentBand(C1.Win.FlexGrid.IBand band);
}

/// <summary>
/// Adds update batching; BeginUpdate and EndUpdate are expected to be called in pairs.
/// </summary>
interface IBandedGrid : IBandContainer
{
    C1.Win.FlexGrid.C1FlexGrid FlexGrid { get; set; }
    IBandLayout Layout { get; }
    void BeginUpdate();
    void EndUpdate();
    /// <summary>
    /// Shows or hides the band header rows, the first HeaderRowCount rows of the grid.
    /// </summary>
    void SetHeaderRowsVisible(bool visible);
    bool IsDesignTime { get; }
    bool HideUnbandedColumns { get; set; }
    int HeaderRowCount { get; }
    int TotalColCount { get; }
    bool BandHeadersShown { get; }
    bool HasBandHeaders { get; }
    bool BandsOutsideColumns { get; set; }
    void OnCaptionChanged(IBandNode node);
    void OnVisibleChanged(IBandNode node);
    void OnImageChanged(IBandNode node);
    void Reset();
}

/// <summary>
/// Drag handling for bands: CanMoveBand gates a move, and ResetDrag clears state between
/// OnDragStart and OnDragEnd.
/// </summary>
interface IDragBandHandler
{
    bool CanMoveBand(C1.Win.FlexGrid.IBand band);
    void ResetDrag();
    bool IsDragging { get; }
    void OnDragStart(C1.Win.FlexGrid.DragRowColEventArgs e);
    void OnDragEnd(C1.Win.FlexGrid.DragRowColEventArgs e);
}

interface IContextMenuProvider
{
    System.Windows.Forms.ToolStripItem[] MenuItems { get; }
    void OnColumnContextMenuOpening(C1.Win.FlexGrid.ColumnContextMenuOpeningEventArgs e);
}

/// <summary>
/// Attach and Detach both take the grid, so a detach names the grid it leaves; IsAttached is
/// settable and can be changed without calling either method.
/// </summary>
interface IBandAttachable : System.IDisposable
{
    bool IsAttached { get; set; }
    void Attach(C1.Win.FlexGrid.C1FlexGrid grid);
    void Detach(C1.Win.FlexGrid.C1FlexGrid grid);
}

interface IBandInitializer
{
    void Initialize(C1.Win.FlexGrid.C1FlexGrid grid);
}

/// <summary>
/// One state per band covering both visibility and collapse; Hidden is zero and so is the default.
/// </summary>
enum BandState
{
    Hidden,
    Visible,
    Collapsed,
    Expanded,
}
