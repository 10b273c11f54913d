/*
 * Holds the per-view display settings of one grid column: eight styles, size, position,
 * visibility, freezing, buttons, dividers and filter access. A bound column is built from a view
 * and a C1DataColumn: styles are created as children of the view's built-in styles, alignment is
 * picked from the data type, and the data column's source settings are then applied over it. A
 * copy constructor clones another column's settings into a new view. After loading, Rebind
 * attaches the styles to the grid and resolves the data column from the index stored through
 * DCIdx. Style and divider events, and most setters, report through OnChanged to the owning view,
 * which relayouts or repaints.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using C1.Win.TrueDBGrid.Localization;
using C1.Win.TrueDBGrid.Util;

#nullable enable
namespace C1.Win.TrueDBGrid
{
  [TypeConverter(typeof (ExpandableObjectConverter))]
  public class C1DisplayColumn : IColumnFilter, IDisposable
  {
    /// <summary>
    /// Owning view; null for columns made by the parameterless constructor until Rebind sets it.
    /// Every notification, resize and repaint below is skipped or guarded when it is null.
    /// </summary>
    internal C1.Win.TrueDBGrid.BaseGrid.View gridView;
    private bool disposed = false;
    /// <summary>
    /// Raw visibility as set by callers; the Visible getter can report the group's visibility
    /// instead while the column is grouped.
    /// </summary>
    internal bool visibleFlag = true;
    /// <summary>
    /// Raw frozen flag; Frozen also reports true when the view itself freezes the column, but only
    /// this flag is serialized.
    /// </summary>
    internal bool frozenFlag = false;
    private bool customState = false;
    private GridLines columnDivider = new GridLines();
    private bool allowFocus = true;
    private Style headingStyle;
    private Style headingHotStyle;
    private Style columnSelectorStyle;
    private Style style;
    private Style footerStyle;
    private Style editorStyle;
    private Style groupHeaderStyle;
    private Style groupFooterStyle;
    private bool locked = false;
    private bool allowSizing = true;
    /// <summary>
    /// Width defaults to 100 and height to 0; the bound constructor replaces both, the width only
    /// when the grid has a nonzero DefColWidth.
    /// </summary>
    internal Size size = new Size(100, 0);
    internal Size defaultSize = new Size(100, 0);
    private int minWidth = 0;
    private Point position = new Point(0, 0);
    private TypeCode dataTypeCode;
    private MergeEnum merge = MergeEnum.None;
    private float scaleFactor;
    private bool headerDivider = true;
    private bool footerDivider = true;
    private bool inGroup = false;
    private bool groupedFlag = false;
    /// <summary>
    /// Exposed through the public SubLine property; it is copied by the copy constructor.
    /// </summary>
    internal int subLine = 0;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public C1DataColumn m_dataCol = (C1DataColumn) null;
    private bool buttonText = false;
    private bool buttonAlways = false;
    private bool buttonCustomStyle = false;
    private bool button = false;
    private bool filterButton = false;
    private bool fetchStyle = false;
    private bool buttonHeader = false;
    private bool buttonFooter = false;
    private bool autoDropDown = false;
    private bool dropDownList = false;
    private bool autoComplete = false;
    private bool showReadOnlyAsDisabled = true;
    private bool ownerDraw = false;
    /// <summary>
    /// Stays -1 until DCIdx is set, normally during deserialization; Rebind uses it to look the
    /// data column up in the grid's Columns, and IColumnFilter.FilterColumnIndex returns it as is.
    /// </summary>
    private int dataColumnIndex = -1;
    /// <summary>
    /// True until a data column is bound by the bound constructor or Rebind; while true, DCIdx
    /// reports -1.
    /// </summary>
    internal bool unbound = true;
    private bool allowExpressionEditing = false;
    internal Hashtable tagTable = new Hashtable();
    /// <summary>
    /// Header and footer rectangles last handed to SetHeaderBounds and SetFooterBounds; an empty
    /// rectangle means nothing to hit-test.
    /// </summary>
    private Rectangle headerBounds = Rectangle.Empty;
    private Rectangle footerBounds = Rectangle.Empty;

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.ScaleDropDownHeight", "The value indicating whether the height of the dropdown list is scaled to fit the height of the C1TrueDBGrid.")]
    public bool ScaleDropDownHeight { get; set; } = true;

    internal float ScaleFactor
    {
      get => this.scaleFactor;
      set => this.scaleFactor = value;
    }

    /// <summary>
    /// Builds detached styles with no view; they are neither children of the view styles nor hooked
    /// until Rebind attaches them and calls HookEvents.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public C1DisplayColumn()
    {
      this.headingStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.columnSelectorStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.headingHotStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.style = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.footerStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.editorStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.groupFooterStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.groupHeaderStyle = new Style((C1.Win.TrueDBGrid.BaseGrid.View) null);
      this.unbound = true;
    }

    /// <summary>
    /// Applies the bound data column's source settings: the button flag can only be turned on here,
    /// never off, then alignment and visibility, and finally a width computed from a character
    /// count. m_dataCol must be set before this runs.
    /// </summary>
    internal void ApplyDataSettings()
    {
      if (this.m_dataCol.SourceSettings.Button)
        this.Button = true;
      this.ApplyDataAlignment();
      if (this.m_dataCol.SourceSettings.HasVisible)
        this.Visible = this.m_dataCol.SourceSettings.Visible;
      if (!this.m_dataCol.SourceSettings.HasCharWidth)
        return;
      // Sample of 62 letters and digits used to find an average character width for the column's
      // font.
      string str = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
      int charCount = this.m_dataCol.SourceSettings.CharWidth;
      // Without a grid there is no Graphics to measure with, so the width is left unchanged.
      if (this.gridView == null || this.gridView.Grid == null)
        return;
      using (Graphics graphics = this.gridView.Grid.CreateGraphics())
      {
        SizeF sizeF = graphics.MeasureString(str, this.Style.Font);
        // Integer division truncates before multiplying: a sample measured at 400 px gives 400 /
        // 62 = 6 px per character, so a CharWidth of 10 sets Width to 60.
        this.Width = Size.Ceiling(sizeF).Width / str.Length * charCount;
      }
    }

    /// <summary>
    /// Stores the current row-style alignment in SavedAlignment before overriding it, so
    /// ResetFromData can restore the value that was in place before the source setting.
    /// </summary>
    private void ApplyDataAlignment()
    {
      this.m_dataCol.SourceSettings.SavedAlignment = this.Style.HorizontalAlignment;
      if (!this.m_dataCol.SourceSettings.HasAlignment)
        return;
      this.Style.HorizontalAlignment = this.m_dataCol.SourceSettings.Alignment;
    }

    /// <summary>
    /// Undoes ApplyDataSettings: the saved alignment comes back only when the source had set one,
    /// and a column whose visibility came from the source is made visible again.
    /// </summary>
    internal void ResetFromData()
    {
      if (this.m_dataCol.SourceSettings.HasAlignment)
        this.Style.HorizontalAlignment = this.m_dataCol.SourceSettings.SavedAlignment;
      if (!this.m_dataCol.SourceSettings.HasVisible)
        return;
      this.Visible = true;
    }

    /// <summary>
    /// Bound constructor; the order matters: styles must exist before ApplyDefaultAlignment, the
    /// type code must be known before alignment is chosen, and m_dataCol must be set before
    /// ApplyDataSettings dereferences it.
    /// </summary>
    internal C1DisplayColumn(C1.Win.TrueDBGrid.BaseGrid.View view, C1DataColumn dataColumn)
    {
      this.gridView = view;
      int num = 0;
      // In the Inverted and Form data views, each column's height comes from the grid's
      // ViewRowHeight.
      if (this.gridView.Grid is C1TrueDBGrid grid && (grid.DataView == DataViewEnum.Inverted || grid.DataView == DataViewEnum.Form))
        num = grid.ViewRowHeight;
      this.CreateStyles();
      this.dataTypeCode = Type.GetTypeCode(dataColumn.DataType);
      this.ApplyDefaultAlignment();
      // A nonpositive view row height (including the 0 left for other views) falls back to the
      // view's ScrollOffset.
      this.size.Height = num <= 0 ? this.gridView.ScrollOffset : num;
      this.HookEvents();
      this.m_dataCol = dataColumn;
      this.unbound = false;
      int defaultWidth = this.gridView.Grid.DefColWidth;
      if (defaultWidth != 0)
        this.size.Width = defaultWidth;
      // A read-only bound property makes the column Locked; this goes through the setter, so the
      // view is notified already during construction.
      if (dataColumn.BoundProperty != null && dataColumn.BoundProperty.IsReadOnly)
        this.Locked = true;
      this.ApplyDataSettings();
    }

    /// <summary>
    /// Unbound column constructor: the type is treated as String, which maps to Near alignment in
    /// ApplyDefaultAlignment, matching the explicit Near settings above it.
    /// </summary>
    internal C1DisplayColumn(C1.Win.TrueDBGrid.BaseGrid.View view)
    {
      this.gridView = view;
      this.CreateStyles();
      this.headingStyle.HorizontalAlignment = AlignHorzEnum.Near;
      this.columnSelectorStyle.HorizontalAlignment = AlignHorzEnum.Near;
      this.headingHotStyle.HorizontalAlignment = AlignHorzEnum.Near;
      this.style.HorizontalAlignment = AlignHorzEnum.Near;
      this.dataTypeCode = TypeCode.String;
      this.ApplyDefaultAlignment();
      this.HookEvents();
    }

    /// <summary>
    /// Copy constructor for another view: each style becomes a child of this view's matching
    /// built-in style and then takes every attribute from the source column's style. Plain settings
    /// are copied field by field, and the data column reference is shared with the source.
    /// </summary>
    internal C1DisplayColumn(C1.Win.TrueDBGrid.BaseGrid.View view, C1DisplayColumn source)
    {
      this.gridView = view;
      this.headingStyle = Style.CreateChild(null, this.gridView.HeadingStyle);
      this.headingStyle.CopyAllFrom(source.headingStyle);
      this.columnSelectorStyle = Style.CreateChild(null, this.gridView.ColumnSelectorStyle);
      this.columnSelectorStyle.CopyAllFrom(source.columnSelectorStyle);
      this.headingHotStyle = Style.CreateChild(null, this.gridView.HeadingHotStyle);
      this.headingHotStyle.CopyAllFrom(source.headingHotStyle);
      this.style = Style.CreateChild(null, this.gridView.RowStyle);
      this.style.CopyAllFrom(source.style);
      this.footerStyle = Style.CreateChild(null, this.gridView.FooterStyle);
      this.footerStyle.CopyAllFrom(source.footerStyle);
      this.editorStyle = Style.CreateChild(null, this.gridView.EditorStyle);
      this.editorStyle.CopyAllFrom(source.editorStyle);
      this.groupFooterStyle = Style.CreateChild(null, this.gridView.RowStyle);
      this.groupFooterStyle.CopyAllFrom(source.groupFooterStyle);
      this.groupHeaderStyle = Style.CreateChild(null, this.gridView.RowStyle);
      this.groupHeaderStyle.CopyAllFrom(source.groupHeaderStyle);
      this.visibleFlag = source.visibleFlag;
      this.allowFocus = source.allowFocus;
      this.locked = source.locked;
      this.allowSizing = source.allowSizing;
      // Size and Point are structs, so the new column gets its own width and height rather than a
      // link to the source's.
      this.size = source.size;
      this.defaultSize = source.defaultSize;
      this.minWidth = source.minWidth;
      this.position = source.position;
      this.dataTypeCode = source.dataTypeCode;
      this.merge = source.merge;
      this.inGroup = source.inGroup;
      this.groupedFlag = source.groupedFlag;
      this.subLine = source.subLine;
      this.m_dataCol = source.m_dataCol;
      this.unbound = source.unbound;
      this.buttonText = source.buttonText;
      this.buttonAlways = source.buttonAlways;
      this.buttonCustomStyle = source.buttonCustomStyle;
      this.button = source.button;
      this.filterButton = source.filterButton;
      this.headerDivider = source.headerDivider;
      this.footerDivider = source.footerDivider;
      this.fetchStyle = source.fetchStyle;
      this.buttonHeader = source.buttonHeader;
      this.buttonFooter = source.buttonFooter;
      this.autoDropDown = source.autoDropDown;
      this.dropDownList = source.dropDownList;
      this.autoComplete = source.autoComplete;
      this.ownerDraw = source.ownerDraw;
      this.allowExpressionEditing = source.allowExpressionEditing;
      this.frozenFlag = source.frozenFlag;
      // Hooks the newly created styles; the source column keeps its own handlers.
      this.HookEvents();
    }

    /// <summary>
    /// If the style has no serialized name, it is replaced by a fresh child of the given view style
    /// that takes the parent's notification setting and names. Either way the resulting style is
    /// attached to the grid, so the caller's field may end up pointing to a new object.
    /// </summary>
    private void AttachDerivedStyle(ref Style target, Style parent)
    {
      if (string.IsNullOrEmpty(target.serializedName))
      {
        target = Style.CreateChild(null, parent);
        target.NotificationsEnabled = parent.NotificationsEnabled;
        target.serializedName = target.Name;
        target.SetParentName(target.Parent.getName());
      }
      target.Attach(this.gridView.Grid);
    }

    /// <summary>
    /// Called after loading, once DCIdx has stored the data column index. It reconnects every style
    /// to the grid, rebuilds the selector and hot-heading styles when they have no serialized name,
    /// resolves the data column and its type code, and hooks events last so the handlers land on
    /// the final style objects.
    /// </summary>
    internal void Rebind(C1.Win.TrueDBGrid.BaseGrid.View view)
    {
      this.gridView = view;
      this.headingStyle.Attach(view.Grid);
      this.AttachDerivedStyle(ref this.columnSelectorStyle, this.gridView.ColumnSelectorStyle);
      this.AttachDerivedStyle(ref this.headingHotStyle, this.gridView.HeadingHotStyle);
      this.style.Attach(view.Grid);
      this.footerStyle.Attach(view.Grid);
      this.editorStyle.Attach(view.Grid);
      // If a group style cannot be attached to the grid, a new child of the row style takes its
      // place instead of letting the exception propagate.
      try
      {
        this.groupFooterStyle.Attach(view.Grid);
      }
      catch
      {
        this.groupFooterStyle = Style.CreateChild(null, this.gridView.RowStyle);
      }
      try
      {
        this.groupHeaderStyle.Attach(view.Grid);
      }
      catch
      {
        this.groupHeaderStyle = Style.CreateChild(null, this.gridView.RowStyle);
      }
      this.m_dataCol = this.gridView.Grid.Columns[this.dataColumnIndex];
      this.dataTypeCode = Type.GetTypeCode(this.m_dataCol.DataType);
      this.unbound = false;
      this.HookEvents();
    }

    internal void SetHeaderBounds(Rectangle rect = default (Rectangle)) => this.headerBounds = rect;

    /// <summary>
    /// Rectangle.Contains excludes the right and bottom edges: bounds (10, 0, 100, 20) match x from
    /// 10 to 109. An unset or cleared rectangle never matches, so point (0, 0) does not hit a
    /// header that was never laid out.
    /// </summary>
    internal bool HitTestHeader(Point point)
    {
      return this.headerBounds != Rectangle.Empty && !this.headerBounds.IsEmpty && this.headerBounds.Contains(point);
    }

    internal void SetFooterBounds(Rectangle rect = default (Rectangle)) => this.footerBounds = rect;

    internal bool HitTestFooter(Point point)
    {
      return this.footerBounds != Rectangle.Empty && !this.footerBounds.IsEmpty && this.footerBounds.Contains(point);
    }

    public void Dispose()
    {
      this.Dispose(true);
    }

    public override string ToString() => this.m_dataCol.ToString();

    /// <summary>
    /// Runs its body once: later calls return early. With disposing true it unhooks the style and
    /// divider handlers, then removes from the grid's style collection each style that is not built
    /// in and has an element.
    /// </summary>
    public virtual void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      if (disposing)
      {
        this.headingStyle.Changed -= new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
        this.columnSelectorStyle.Changed -= new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
        this.headingHotStyle.Changed -= new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
        this.style.Changed -= new Style.StyleChangedHandler(this.OnStyleChanged);
        this.footerStyle.Changed -= new Style.StyleChangedHandler(this.OnFooterStyleChanged);
        this.groupFooterStyle.Changed -= new Style.StyleChangedHandler(this.OnStyleChanged);
        this.groupHeaderStyle.Changed -= new Style.StyleChangedHandler(this.OnStyleChanged);
        this.columnDivider.a -= new GridLines.ti(this.OnColumnDividerChanged);
        if (this.gridView != null && this.gridView.Grid != null)
        {
          if (!this.headingStyle.isBuiltIn && this.headingStyle.element != null)
          {
            // Exceptions from removing a style are ignored, so one failed removal does not stop
            // the removal of the remaining styles, and disposed is still set.
            try
            {
              this.gridView.Grid.Styles.Remove(this.headingStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.columnSelectorStyle.isBuiltIn && this.columnSelectorStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.columnSelectorStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.headingHotStyle.isBuiltIn && this.headingHotStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.headingHotStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.style.isBuiltIn && this.style.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.style.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.footerStyle.isBuiltIn && this.footerStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.footerStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.editorStyle.isBuiltIn && this.editorStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.editorStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.groupFooterStyle.isBuiltIn && this.groupFooterStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.groupFooterStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
          if (!this.groupHeaderStyle.isBuiltIn && this.groupHeaderStyle.element != null)
          {
            try
            {
              this.gridView.Grid.Styles.Remove(this.groupHeaderStyle.Name);
            }
            catch (Exception ex)
            {
            }
          }
        }
      }
      // Set even when disposing is false, so a later Dispose(true) will not unhook or remove
      // anything.
      this.disposed = true;
    }

    /// <summary>
    /// Sets the raw visibility without the resize, relayout and repaint done by the Visible setter.
    /// </summary>
    internal void SetVisibleState(bool visible) => this.visibleFlag = visible;

    /// <summary>
    /// Each column style inherits from the view's matching style; the group header and footer
    /// styles inherit from the row style. The selector and hot-heading styles also take their
    /// parent's notification setting.
    /// </summary>
    private void CreateStyles()
    {
      this.headingStyle = Style.CreateChild(null, this.gridView.HeadingStyle);
      this.columnSelectorStyle = Style.CreateChild(null, this.gridView.ColumnSelectorStyle);
      this.columnSelectorStyle.NotificationsEnabled = this.gridView.ColumnSelectorStyle.NotificationsEnabled;
      this.headingHotStyle = Style.CreateChild(null, this.gridView.HeadingHotStyle);
      this.headingHotStyle.NotificationsEnabled = this.gridView.HeadingHotStyle.NotificationsEnabled;
      this.style = Style.CreateChild(null, this.gridView.RowStyle);
      this.footerStyle = Style.CreateChild(null, this.gridView.FooterStyle);
      this.editorStyle = Style.CreateChild(null, this.gridView.EditorStyle);
      this.groupFooterStyle = Style.CreateChild(null, this.gridView.RowStyle);
      this.groupHeaderStyle = Style.CreateChild(null, this.gridView.RowStyle);
    }

    /// <summary>
    /// The three header styles report CaptionStyle, the footer style reports FooterStyle, and the
    /// row and group styles report All. Dispose must remove exactly the handlers added here.
    /// </summary>
    private void HookEvents()
    {
      this.headingStyle.Changed += new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
      this.columnSelectorStyle.Changed += new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
      this.headingHotStyle.Changed += new Style.StyleChangedHandler(this.OnHeadingStyleChanged);
      this.style.Changed += new Style.StyleChangedHandler(this.OnStyleChanged);
      this.footerStyle.Changed += new Style.StyleChangedHandler(this.OnFooterStyleChanged);
      this.groupFooterStyle.Changed += new Style.StyleChangedHandler(this.OnStyleChanged);
      this.groupHeaderStyle.Changed += new Style.StyleChangedHandler(this.OnStyleChanged);
      this.columnDivider.a += new GridLines.ti(this.OnColumnDividerChanged);
    }

    private void NotifyChanged() => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.All);

    /// <summary>
    /// Forwards the change kind to the owning view, which decides how to relayout or repaint; with
    /// no view the change is silently dropped.
    /// </summary>
    protected virtual void OnChanged(C1DisplayColumn.ColumnChangedEnum what)
    {
      this.gridView?.OnDisplayColumnChanged(what, this);
    }

    private void OnHeadingStyleChanged(object sender, StyleAttributesEventArgs e) => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CaptionStyle);

    private void OnFooterStyleChanged(object sender, StyleAttributesEventArgs e) => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.FooterStyle);

    private void OnStyleChanged(object sender, StyleAttributesEventArgs e) => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.All);

    private void OnColumnDividerChanged(object sender, EventArgs e)
    {
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.ColumnDivider);
    }

    private void OnHeaderDividerChanged() => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CaptionDivider);

    private void OnFooterDividerChanged() => this.OnChanged(C1DisplayColumn.ColumnChangedEnum.FooterDivider);

    /// <summary>
    /// Resets the four main styles, then picks the alignment from the data type and only after that
    /// reapplies the data source alignment, so a source alignment wins over the type default.
    /// ApplyDataAlignment also records the new SavedAlignment.
    /// </summary>
    internal void ResetStyles()
    {
      this.Style?.Reset();
      this.HeadingStyle?.Reset();
      this.HeadingHotStyle?.Reset();
      this.ColumnSelectorStyle?.Reset();
      this.ApplyDefaultAlignment();
      this.ApplyDataAlignment();
    }

    /// <summary>
    /// Maps the column type to a horizontal alignment: Boolean is centered, the listed integer,
    /// floating-point, Decimal and DateTime types are aligned Far, and everything else, including
    /// String, Byte and Char, stays Near.
    /// </summary>
    private void ApplyDefaultAlignment()
    {
      AlignHorzEnum horizontalAlignment = AlignHorzEnum.Near;
      switch (this.dataTypeCode)
      {
        case TypeCode.Boolean:
          horizontalAlignment = AlignHorzEnum.Center;
          break;
        case TypeCode.Int16:
        case TypeCode.Int32:
        case TypeCode.Int64:
        case TypeCode.UInt16:
        case TypeCode.UInt32:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
        case TypeCode.DateTime:
          horizontalAlignment = AlignHorzEnum.Far;
          break;
      }
      // Each header style's notification flag is captured before its alignment is set and written
      // back afterwards, so whatever the setter does to it, the flag ends as it was. The row style
      // is set without this step.
      bool n = this.headingStyle.NotificationsEnabled;
      this.headingStyle.HorizontalAlignment = horizontalAlignment;
      this.headingStyle.NotificationsEnabled = n;
      n = this.columnSelectorStyle.NotificationsEnabled;
      this.columnSelectorStyle.HorizontalAlignment = horizontalAlignment;
      this.columnSelectorStyle.NotificationsEnabled = n;
      n = this.headingHotStyle.NotificationsEnabled;
      this.headingHotStyle.HorizontalAlignment = horizontalAlignment;
      this.headingHotStyle.NotificationsEnabled = n;
      this.style.HorizontalAlignment = horizontalAlignment;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.AutoDropDown", "Sets or retrieves whether the dropdown opens automatically when a key is typed.")]
    public bool AutoDropDown
    {
      get => this.autoDropDown;
      set => this.autoDropDown = value;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.AutoComplete", "Sets or retrieves whether the dropdown auto fills the edit cell with the matched entry.")]
    public bool AutoComplete
    {
      get => this.autoComplete;
      set => this.autoComplete = value;
    }

    [Browsable(false)]
    [C1Description("C1DisplayColumn.CellTop", "Returns the vertical offset of the top of the cell for the current row.")]
    public int CellTop => this.gridView.GetCellTop(this);

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.DropDownList", "Sets or retrieves whether dropdown acts like a dropdown list (text portion is not editable).")]
    public bool DropDownList
    {
      get => this.dropDownList;
      set => this.dropDownList = value;
    }

    [C1Description("C1DisplayColumn.HeadingStyle", "Returns the style used to render the column header.")]
    public Style HeadingStyle
    {
      get => this.headingStyle;
      set => this.headingStyle = value;
    }

    [C1Description("C1DisplayColumn.HeadingHotStyle", "Returns the style used to render the hot column header.")]
    public Style HeadingHotStyle
    {
      get => this.headingHotStyle;
      set => this.headingHotStyle = value;
    }

    [C1Description("C1DisplayColumn.AllowExpressionEditing", "Gets or sets whether the Expression property of this column can be edited by clicking on the ExpressionEditor icon in the column header.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool AllowExpressionEditing
    {
      get => this.allowExpressionEditing;
      // Enabling the flag gives the data column's expression settings the shared editor factory
      // only when they have no editors yet, so editors set earlier are kept. Disabling only
      // repaints.
      set
      {
        if (this.allowExpressionEditing == value)
          return;
        this.allowExpressionEditing = value;
        if (this.allowExpressionEditing && this.DataColumn != null && this.DataColumn.ExpressionSettings != null && this.DataColumn.ExpressionSettings.ExpressionEditors == null)
          this.DataColumn.ExpressionSettings.SetExpressionEditors(ExpressionEditorFactory.Instance);
        if (this.gridView == null)
          return;
        this.gridView.InvalidateGrid();
      }
    }

    [C1Description("C1DisplayColumn.ColumnSelectorStyle", "Returns the style used to render the current column header.")]
    public Style ColumnSelectorStyle
    {
      get => this.columnSelectorStyle;
      set => this.columnSelectorStyle = value;
    }

    [C1Description("C1DisplayColumn.Style", "Returns the style used to render a column.")]
    public Style Style
    {
      get => this.style;
      set => this.style = value;
    }

    [C1Description("C1DisplayColumn.FooterStyle", "Returns the style used to render the column footer.")]
    public Style FooterStyle
    {
      get => this.footerStyle;
      set => this.footerStyle = value;
    }

    [C1Description("C1DisplayColumn.EditorStyle", "Returns the style used for the editor.")]
    public Style EditorStyle
    {
      get => this.editorStyle;
      set => this.editorStyle = value;
    }

    [C1Description("C1DisplayColumn.ShowReadOnlyAsDisabled", "Gets or sets a value indicating whether checkboxes or radiobuttons in this column look like as disabled when this column is read only.")]
    [DefaultValue(true)]
    public bool ShowReadOnlyAsDisabled
    {
      get => this.showReadOnlyAsDisabled;
      // Changing the flag only repaints the grid; nothing is recalculated.
      set
      {
        if (this.showReadOnlyAsDisabled == value)
          return;
        this.showReadOnlyAsDisabled = value;
        if (this.gridView == null)
          return;
        this.gridView.InvalidateGrid();
      }
    }

    [C1Description("C1DisplayColumn.GroupHeaderStyle", "Returns the style used to render the cell in the grouped header row.")]
    public Style GroupHeaderStyle
    {
      get => this.groupHeaderStyle;
      set => this.groupHeaderStyle = value;
    }

    [C1Description("C1DisplayColumn.GroupFooterStyle", "Returns the style used to render the cell in the grouped footer row.")]
    public Style GroupFooterStyle
    {
      get => this.groupFooterStyle;
      set => this.groupFooterStyle = value;
    }

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.Visible", "Sets or retrieves the columns visibility.")]
    public bool Visible
    {
      // While the grid is not serializing, a grouped column with a data column reports its group's
      // ColumnVisible instead of the raw flag. During serialization the raw flag is always
      // written.
      get
      {
        return this.gridView != null && this.gridView.Grid != null && !this.gridView.Grid.m_serializing && this.inGroup && this.m_dataCol != null ? this.m_dataCol.GroupInfo.ColumnVisible : this.visibleFlag;
      }
      // The early return compares the raw flag, not the getter, so setting a grouped column to the
      // value it already holds does nothing. Otherwise the current cell is reset and the column is
      // resized in every split with its current width and the new visibility, then the view
      // relayouts and repaints.
      set
      {
        if (this.visibleFlag == value)
          return;
        this.visibleFlag = value;
        if (this.gridView != null && this.gridView.Grid != null)
        {
          this.gridView.Grid.ViewManager.ResetCurrentCell();
          this.gridView.Grid.ViewManager.ResizeColumnAcrossSplits(this.gridView, this.m_dataCol, this.size.Width, value);
        }
        if (this.gridView != null)
        {
          this.gridView.RecalcLayout(false);
          this.gridView.InvalidateGrid();
        }
      }
    }

    [C1Description("C1DisplayColumn.ColumnDivider", "Sets or retrieves the style of the border drawn between columns.")]
    public GridLines ColumnDivider
    {
      get => this.columnDivider;
      set => this.columnDivider = value;
    }

    /// <summary>
    /// Changes the width with no split resizing, relayout or repaint, unlike the Width setter.
    /// </summary>
    internal void SetWidth(int width) => this.size.Width = width;

    [DefaultValue(100)]
    [C1Description("C1DisplayColumn.Width", "Sets or retrieves the width of a column.")]
    public int Width
    {
      get => this.size.Width;
      // A new width is pushed to the same column in every split together with the raw visibility
      // flag, then the view relayouts and repaints; an unchanged width does nothing.
      set
      {
        if (this.size.Width == value)
          return;
        this.size.Width = value;
        if (this.gridView != null && this.gridView.Grid != null)
          this.gridView.Grid.ViewManager.ResizeColumnAcrossSplits(this.gridView, this.m_dataCol, value, this.visibleFlag);
        if (this.gridView == null)
          return;
        this.gridView.RecalcLayout(false);
        this.gridView.InvalidateGrid();
      }
    }

    [DefaultValue(0)]
    [C1Description("C1DisplayColumn.Height", "Sets or retrieves the height of a column.")]
    public int Height
    {
      get => this.size.Height;
      // Like Width, but the change is spread across the splits as a row height.
      set
      {
        if (this.size.Height == value)
          return;
        this.size.Height = value;
        if (this.gridView != null && this.gridView.Grid != null)
          this.gridView.Grid.ViewManager.ResizeRowAcrossSplits(this.gridView, this.m_dataCol, value, this.visibleFlag);
        if (this.gridView == null)
          return;
        this.gridView.RecalcLayout(false);
        this.gridView.InvalidateGrid();
      }
    }

    internal int PositionX
    {
      get => this.position.X;
      set => this.position.X = value;
    }

    internal int PositionY
    {
      get => this.position.Y;
      set => this.position.Y = value;
    }

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.AllowFocus", "Sets or retrieves the ability of a column to receive focus.")]
    public bool AllowFocus
    {
      get => this.allowFocus;
      set => this.allowFocus = value;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.Locked", "Sets or retrieves whether editing is permitted in the column.")]
    public bool Locked
    {
      get => this.locked;
      // Locked, Merge and the button flags report All to the view, and only when the value
      // actually changes.
      set
      {
        if (this.locked == value)
          return;
        this.locked = value;
        this.NotifyChanged();
      }
    }

    [DefaultValue(MergeEnum.None)]
    [C1Description("C1DisplayColumn.Merge", "Sets or retrieves whether contiguous like-valued cells of this column are merged into one large cell.")]
    public MergeEnum Merge
    {
      get => this.merge;
      set
      {
        if (this.merge == value)
          return;
        this.merge = value;
        this.NotifyChanged();
      }
    }

    internal bool IsInGroup
    {
      get => this.inGroup;
      set => this.inGroup = value;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.Frozen", "Gets or sets a value indicating whether the column scrolls.")]
    public bool Frozen
    {
      // The view can freeze a column independently of the flag; in that case the getter returns
      // true even when frozenFlag is false.
      get
      {
        if (this.gridView != null && this.gridView.IsFrozenByView(this))
          return true;
        return this.frozenFlag;
      }
      set
      {
        if (this.frozenFlag == value)
          return;
        this.frozenFlag = value;
        this.OnChanged(C1DisplayColumn.ColumnChangedEnum.Frozen);
      }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||: the filter is active when both the data field and the
    /// filter text are nonempty, or when a filter condition source exists. An empty DataField with
    /// FilterText "x" therefore counts only if a condition source is set. DataColumn must not be
    /// null.
    /// </summary>
    internal bool HasActiveFilter()
    {
      return this.DataColumn.DataField.Length > 0 && this.DataColumn.FilterText.Length > 0 || this.DataColumn.FilterConditionSource != null;
    }

    /// <summary>
    /// The explicit cast requires the view's grid to be a C1TrueDBGrid. A column without an active
    /// filter adds nothing, so the result is the builder's text with no column in it.
    /// </summary>
    public string GetFilterExpression()
    {
      FilterExpressionBuilder builder = new FilterExpressionBuilder((C1TrueDBGrid) this.gridView.Grid);
      if (this.HasActiveFilter())
        builder.AddColumn(this);
      return builder.ToString();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual bool ShouldSerializeFrozen() => this.frozenFlag;

    internal bool HasCustomState
    {
      get => this.customState;
      set => this.customState = value;
    }

    [DefaultValue(0)]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int SubLine
    {
      get => this.subLine;
      set => this.subLine = value;
    }

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.AllowSizing", "Sets or retrieves interactive column resizing.")]
    public bool AllowSizing
    {
      // A grouped column whose group hides it cannot be resized, whatever the stored flag;
      // otherwise the stored flag is returned.
      get
      {
        return !this.inGroup || this.m_dataCol == null || this.m_dataCol.GroupInfo.ColumnVisible ? this.allowSizing : false;
      }
      set => this.allowSizing = value;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual bool ShouldSerializeAllowSizing() => !this.allowSizing;

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.ButtonText", "Sets or retrieves whether cells in this column look like buttons.")]
    public bool ButtonText
    {
      get => this.buttonText;
      set
      {
        if (this.buttonText == value)
          return;
        this.buttonText = value;
        this.NotifyChanged();
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.ButtonAlways", "Sets or retrieves if buttons are displayed for all cells in column.")]
    public bool ButtonAlways
    {
      get => this.buttonAlways;
      set
      {
        if (this.buttonAlways == value)
          return;
        this.buttonAlways = value;
        this.NotifyChanged();
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.ButtonCustomStyle", "Gets or sets a value indicating whether buttons will use a custom style.")]
    public bool ButtonCustomStyle
    {
      get => this.buttonCustomStyle;
      set
      {
        if (this.buttonCustomStyle == value)
          return;
        this.buttonCustomStyle = value;
        this.NotifyChanged();
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.Button", "Sets or retrieves whether a dropdown button will be displayed in this column.")]
    public bool Button
    {
      get => this.button;
      set
      {
        if (this.button == value)
          return;
        this.button = value;
        this.NotifyChanged();
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.FilterButton", "Sets or retrieves whether a button will be displayed for the filter column.")]
    public bool FilterButton
    {
      // The button also shows when the data column has FilterDropdown set, even if the own flag is
      // false.
      get => this.filterButton || this.m_dataCol != null && this.m_dataCol.FilterDropdown;
      set
      {
        if (this.filterButton == value)
          return;
        this.filterButton = value;
        this.NotifyChanged();
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual bool ShouldSerializeFilterButton() => this.filterButton;

    [DefaultValue(0)]
    [C1Description("C1DisplayColumn.MinWidth", "Sets or retrieves the minimum width a column can resize to when in springmode.")]
    public int MinWidth
    {
      get => this.minWidth;
      set => this.minWidth = value;
    }

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.HeaderDivider", "Sets or retrieves whether to display the divider for this column in the header area.")]
    public bool HeaderDivider
    {
      get => this.headerDivider;
      set
      {
        if (this.headerDivider == value)
          return;
        this.headerDivider = value;
        // The header and footer divider setters report CaptionDivider and FooterDivider instead of
        // All.
        this.OnHeaderDividerChanged();
      }
    }

    [DefaultValue(true)]
    [C1Description("C1DisplayColumn.FooterDivider", "Sets or retrieves whether to display the divider for this column in the footer area.")]
    public bool FooterDivider
    {
      get => this.footerDivider;
      set
      {
        if (this.footerDivider == value)
          return;
        this.footerDivider = value;
        this.OnFooterDividerChanged();
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.FetchStyle", "Sets or retrieves whether the FetchCellStyle event will be raised for a column.")]
    public bool FetchStyle
    {
      get => this.fetchStyle;
      set
      {
        if (this.fetchStyle == value)
          return;
        this.fetchStyle = value;
        // Reports FetchStyle so the view can react to the changed flag.
        this.OnChanged(C1DisplayColumn.ColumnChangedEnum.FetchStyle);
      }
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.ButtonHeader", "Controls whether a column header will act like a standard button.")]
    public bool ButtonHeader
    {
      get => this.buttonHeader;
      set => this.buttonHeader = value;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.ButtonFooter", "Controls whether a column footer will act like a standard button.")]
    public bool ButtonFooter
    {
      get => this.buttonFooter;
      set => this.buttonFooter = value;
    }

    [DefaultValue(false)]
    [C1Description("C1DisplayColumn.OwnerDraw", "Sets or retrieves whether cells in this column are drawn by the user in the OwnerDrawCell event.")]
    public bool OwnerDraw
    {
      get => this.ownerDraw;
      set => this.ownerDraw = value;
    }

    [Browsable(false)]
    [C1Description("C1DisplayColumn.DataColumn", "Returns the C1DataColumn associated with this column.")]
    public C1DataColumn DataColumn => this.m_dataCol;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    protected virtual int DCIdx
    {
      // The getter looks the data column up in the grid's Columns each time; the setter only
      // stores the index for Rebind, so reading right after setting does not return the stored
      // value until Rebind has bound the column.
      get => !this.unbound ? this.gridView.Grid.Columns.IndexOf(this.m_dataCol) : -1;
      set => this.dataColumnIndex = value;
    }

    /// <summary>
    /// Cell conditions live on the column's row style; each add or clear reports CellCondition so
    /// the view redraws the affected cells.
    /// </summary>
    public void AddCellStyle(CellStyleFlag condition, Style style)
    {
      this.style.AddCellCondition(condition, style);
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CellCondition);
    }

    /// <summary>
    /// Adds a value condition that pairs the given flag and regular expression with a style on the
    /// row style.
    /// </summary>
    public void AddRegexCellStyle(CellStyleFlag condition, Style style, string regex)
    {
      this.style.AddValueCondition(condition, regex, style);
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CellCondition);
    }

    public void ClearCellStyle(CellStyleFlag condition)
    {
      this.style.RemoveCondition(condition);
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CellCondition);
    }

    public void ClearRegexCellStyle(CellStyleFlag condition)
    {
      this.style.RemoveValueCondition(condition, "");
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CellCondition);
    }

    /// <summary>
    /// Removes the value condition registered for this flag and pattern from the row style.
    /// </summary>
    public void ClearRegexCellStyle(CellStyleFlag condition, string regex)
    {
      this.style.RemoveValueCondition(condition, regex);
      this.OnChanged(C1DisplayColumn.ColumnChangedEnum.CellCondition);
    }

    /// <summary>
    /// Delegates to the view, which computes the width and applies it.
    /// </summary>
    public void AutoSize() => this.gridView.AutoSizeColumn(this);

    /// <summary>
    /// Reads the data column's caption, so the column needs a data column to be named.
    /// </summary>
    public string Name => this.m_dataCol.Caption;

    internal TypeCode DataTypeCode => this.dataTypeCode;

    /// <summary>
    /// Explicit IColumnFilter members forward to the data column. Without one, reads fall back to
    /// Default, null or typeof(string) and writes are ignored, except FilterNumberFormat, which
    /// dereferences the data column.
    /// </summary>
    AllowFiltering IColumnFilter.FilterPermission
    {
      get => this.DataColumn == null ? AllowFiltering.Default : this.DataColumn.AllowFiltering;
      set
      {
        if (this.DataColumn == null)
          return;
        this.DataColumn.AllowFiltering = value;
      }
    }

    FilterBase IColumnFilter.FilterSource
    {
      get => this.DataColumn == null ? (FilterBase) null : this.DataColumn.FilterSource;
      set
      {
        if (this.DataColumn == null)
          return;
        this.DataColumn.FilterSource = value;
      }
    }

    FilterBase IColumnFilter.FilterConditionSource => this.DataColumn == null ? (FilterBase) null : this.DataColumn.FilterConditionSource;

    /// <summary>
    /// True only when the data column exists and has a filter condition source.
    /// </summary>
    bool IColumnFilter.HasFilterCondition => this.DataColumn?.FilterConditionSource != null;

    ValueItems IColumnFilter.ValueItemsList => this.DataColumn == null ? (ValueItems) null : this.DataColumn.ValueItems;

    Type IColumnFilter.FilterDataType => this.DataColumn == null ? typeof (string) : this.DataColumn.DataType;

    int IColumnFilter.FilterColumnIndex => this.dataColumnIndex;

    string IColumnFilter.FilterNumberFormat => this.DataColumn.NumberFormat;

    bool IColumnFilter.IsFilterButtonVisible
    {
      // The column's own dropdown filter button is reported only when the view does not show its
      // filter bar.
      get
      {
        return this.DataColumn != null && this.DataColumn.FilterDropdown && !this.gridView.FilterBar;
      }
    }

    void IColumnFilter.dd() => this.DataColumn.FilterText = string.Empty;

    /// <summary>
    /// Tells the view what kind of change OnChanged reports; All is sent for style changes on the
    /// row and group styles and for most flag changes.
    /// </summary>
    public enum ColumnChangedEnum
    {
      All,
      CaptionStyle,
      FooterStyle,
      ColumnStyle,
      ColumnDivider,
      CaptionDivider,
      Merge,
      Appearance,
      FooterDivider,
      FetchStyle,
      CellCondition,
      Frozen,
      OwnerDraw,
    }
  }
}
