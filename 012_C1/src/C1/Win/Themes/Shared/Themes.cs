/*
 * Declares, as internal enums, the option sets used to describe theme settings for many controls,
 * plus one interface through which a control is told that the theme changed. Each enum numbers its
 * members by position from zero unless a value is given, so an unset field holds its first member.
 * The exceptions are noted where they occur.
 */
namespace C1.Win.Themes.Shared
{
internal enum AlignHorzEnum { General, Near, Center, Far, Justify}
internal enum AlignVertEnum { Top, Center, Bottom}
/// <summary>
/// Backed by byte, like the Flex_ enums below, so every member value must fit in 0 to 255. NotSet
/// is 0, which is also the value of an unset field.
/// </summary>
internal enum Alignment : byte { NotSet, Near, Far, Center, Spread}
internal enum BackgroundGradient { None, Automatic, Silver, Blue, Gold, Olive, Vista}
internal enum BackgroundPictureDrawModeEnum { Center, Stretch, Tile, Fill}
internal enum BorderType { None, Flat, Raised, Inset, Groove, Fillet, RaisedBevel, InsetBevel}
internal enum C1GaugeBorderStyle { None, Solid, Dash, Dot, DashDot, DashDotDot}
internal enum C1MapDashStyle { Solid, Dash, Dot, DashDot, DashDotDot}
/// <summary>
/// Its members match Chart_GradientStyleEnum below name for name and position for position, so a
/// numeric cast between the two keeps the name.
/// </summary>
internal enum C1MapGradientStyle { None, Horizontal, HorizontalCenter, Vertical, VerticalCenter, Diagonal, DiagonalCenter, DiagonalBack, DiagonalBackCenter, Radial, FromCenter}
internal enum Chart_AlignImageEnum { Hide, Left, Right, Top, Bottom, Center, Scale, Stretch, Tile}
internal enum Chart_BorderStyleEnum { NotSet, None, Empty, Solid, Raised, Inset, RaisedBevel, InsetBevel, Groove, Fillet, Double, Dashed, Opaque}
/// <summary>
/// Numbering continues from the explicit -2, so Custom is -1, Standard is 0 and Office is 1. An
/// unset field therefore reads as Standard, not CopyCurrentToCustom.
/// </summary>
internal enum Chart_ColorGeneration { CopyCurrentToCustom = -2, Custom, Standard, Office, GrayScale, Apex, Aspect, Civic, Concourse, Equity, Flow, Foundry, Median, Metro, Module, Opulent, Oriel, Origin, Paper, Solstice, Technic, Trek, Urban, Verve}
internal enum Chart_GradientStyleEnum { None, Horizontal, HorizontalCenter, Vertical, VerticalCenter, Diagonal, DiagonalCenter, DiagonalBack, DiagonalBackCenter, Radial, FromCenter}
internal enum Chart_RotationEnum { Rotate0, Rotate90, Rotate180, Rotate270}
internal enum CheckBoxStyleEnum { System, Office2007Black, Office2007Blue, Office2007Silver, Office2010Black, Office2010Blue, Office2010Silver, Office2013, Windows10, Office365White, Office365Black}
internal enum DataFilter_CaptionGlyphType { Default, Arrow}
internal enum DataFilter_GlyphSize { Small, Medium, Large}
internal enum Dock_SizeMode { Normal, Fit, FillToEnd}
internal enum FlexChartPalette { Standard, Cocoa, Coral, Dark, Highcontrast, Light, Midnight, Modern, Organic, Slate, Zen, Cyborg, Superhero, Flatly, Darkly, Cerulean, Custom}
internal enum Flex_BorderAlign : byte { Inside, Center, Outside}
internal enum Flex_BorderDirEnum : byte { Both, Horizontal, Vertical, BothDifferent}
internal enum Flex_BorderStyleEnum : byte { None, Flat, Double, Raised, Inset, Groove, Fillet, Dotted}
internal enum Flex_DisplayEnum : byte { TextOnly, ImageOnly, Overlay, Stack, None}
internal enum Flex_FocusRectEnum : byte { None, Light, Heavy, Solid, Raised, Inset, Background}
internal enum Flex_IconsStyle : byte { Default, Office365}
internal enum Flex_MarqueeBorderMode : byte { None, CellRange}
internal enum Flex_TextDirectionEnum : byte { Normal, Up, Down}
internal enum Flex_TextEffectEnum : byte { Flat, Raised, Inset}
/// <summary>
/// The members are numbered 0 to 13 in sequence rather than as single bits, so or-ing two of them
/// gives another member. For example, Lines (1) with Symbols (2) yields ButtonBar (3).
/// </summary>
internal enum Flex_TreeStyleFlags : byte { None, Lines, Symbols, ButtonBar, Leaf, Columns, Complete, Simple, CompleteLeaf, SimpleLeaf, SimpleColumns, SimpleLeafColumns, SymbolsAndColumns, SymbolsAndBar}
internal enum ForegroundPicturePosition { Near, Far, LeftOfText, RightOfText, TopOfText, BottomOfText, PictureOnly, TextOnly}
internal enum Gantt_BarShape { None, ThickBar, TopBar, MiddleBar, BottomBar, TopLine, MiddleLine, BottomLine, Frame, HalfFrame}
internal enum Gantt_HatchPattern { Empty, SolidBrush, Gradient, Percent25, Percent50, Percent70, ForwardDiagonal, BackwardDiagonal, DiagonalCross, Vertical, Horizontal, NarrowVertical, NarrowHorizontal, Confetti, ZigZag}
internal enum Gantt_ProgressLineStyle { None, Solid, Dash, Dot, DashDot, DashDotDot}
internal enum Gantt_TaskProperty { None, Name, Mode, Calendar, Duration, DurationUnits, Start, Finish, PercentComplete, Deadline, ConstraintType, ConstraintDate, Predecessors, ResourceNames, Notes}
internal enum GradientMode { None, Horizontal, Vertical, DiagonalDown, DiagonalUp, Radial}
internal enum GroupTabStyle { FullWidth, Office2007, Office2016}
/// <summary>
/// ThemeChanged receives the theme as object, so each implementer casts it to the type it expects.
/// </summary>
internal interface IC1ThemeControl { void ThemeChanged(object theme); }
internal enum ImageScaling { Clip, Stretch, Scale, Tile, TileStretch, TileStretchHorizontal, TileStretchVertical, Hide}
internal enum ImageSetEnum { Classic, Flat, XP, XP2, XP3, Adobe, OsX, Original}
internal enum LineStyle { None, Single, Double, Raised, Inset}
/// <summary>
/// Office2007 is 2, Office2010 is 3, Office2016 is 5 and Office2016Dark is 6. No member is 0, so a
/// zero or unset value names no palette.
/// </summary>
internal enum PaletteType { Office2007 = 2, Office2010, Office2016 = 5, Office2016Dark }
internal enum RadialMenuTooltipPosition : byte { None, Left, Top, Right, Bottom}
internal enum Ribbon365_ThemeLightness { Colorful, Black, DarkGray, White}
internal enum Ribbon_ThemeColor { Azure, Blue, Green, Orange, Orchid, Red, Teal, Violet}
internal enum Ribbon_ThemeLightness { DarkGray, LightGray, White}
internal enum SelectionView { Default, LeftBorderLine}
internal enum TabShape { Rectangle, Rounded, Sloping, Office365}
/// <summary>
/// Same byte backing and member order as Flex_TextDirectionEnum, so values cast between the two
/// keep their names.
/// </summary>
internal enum TextDirection : byte { Normal, Up, Down}
/// <summary>
/// Members take their position as their value, with Custom as 0. Inserting a member before the end
/// renumbers every later member.
/// </summary>
internal enum ThemeVisualStyle { Custom, System, Office2007Blue, Office2007Black, Office2007Silver, Office2010Blue, Office2010Black, Office2010Silver, Windows7, WinXPBlue, WinXPSilver, WinXPOlive, Royale, Yahoo, Aero, Office2003Blue, Office2003Olive, Office2003Silver, OfficeXP, Classic, WindowsXP}
internal enum ThumbType { Rectangle, Rounded}
internal enum Tile_ScrollBarStyle { Default, System, Windows11}
internal enum TreeViewBorderStyleEnum { ColumnsHeaderOnly, None, ColumnsLineOnly, Full}
internal enum TreeViewExpandButtonStyle { System, VS2015, Windows10, Windows11White, Windows11Black, Office365White, Office365Black}
internal enum WeekTabStyle { Office2007, Office2016}
}
