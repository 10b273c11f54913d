namespace C1.Win.Input.MultiColumnCombo
{
  using C1.Win.FlexGrid;
  using C1.Win.Input.MultiColumnCombo.Localization;
  using System.ComponentModel;

  /// <summary>
  /// Describes a column in a <see cref="MultiColumnCombo"/> control.
  /// </summary>
  public class DisplayColumn : INotifyPropertyChanged
  {
    /// <summary>
    /// Width -1 stands for the default column width. The setter stores any int without checking it,
    /// and ApplyDisplayColumn passes the value unchanged to the grid column.
    /// </summary>
    private int _width = -1;
    private AggregateEnum _aggregate = AggregateEnum.None;
    /// <summary>
    /// Starts as an empty string rather than null, so the field matches its DefaultValue("") and
    /// the designer leaves it out of generated code for new columns.
    /// </summary>
    private string _groupExpression = "";
    private bool _allowNull = true;
    private bool _allowSorting = true;
    private AllowFiltering _allowFiltering = AllowFiltering.Default;
    /// <summary>
    /// Null by default. The collection's name indexer compares with ==, so a lookup for null finds
    /// the first unnamed column.
    /// </summary>
    private string _name = null;
    private string _caption = null;
    private bool _visible = true;
    private bool _allowResizing = true;
    private TextAlignEnum _textAlign = TextAlignEnum.GeneralCenter;
    private ImageAlignEnum _imageAlign = ImageAlignEnum.LeftCenter;

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.PropertyChanged", "Occurs when a property value changes.")]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets or sets the width of this column, in pixels (the value -1 represents the default column width).
    /// </summary>
    [C1Category("Layout"), C1Description("DisplayColumn.Width", "The width of this column, in pixels (the value -1 represents the default column width).")]
    [DefaultValue(-1)]
    public int Width
    {
      get { return _width; }
      set { SetField(ref _width, value); }
    }

    /// <summary>
    /// Gets or sets the aggregate to display on group rows for this column.
    /// </summary>
    [C1Category("Data"), C1Description("DisplayColumn.Aggregate", "The aggregate to display on group rows for this column.")]
    [DefaultValue(AggregateEnum.None)]
    public AggregateEnum Aggregate
    {
      get { return _aggregate; }
      set { SetField(ref _aggregate, value); }
    }

    /// <summary>
    /// Gets or sets the group expression for column.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.GroupExpression", "The group expression for column.")]
    [DefaultValue("")]
    public string GroupExpression
    {
      get { return _groupExpression; }
      set { SetField(ref _groupExpression, value); }
    }

    /// <summary>
    /// Gets or sets the value that indicates whether that cells in the DisplayColumn will accept null value or null will be replaced by default value in unbound mode.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.AllowNull", "The value that indicates whether that cells in the DisplayColumn will accept null value or null will be replaced by default value in unbound mode.")]
    [DefaultValue(true)]
    public bool AllowNull
    {
      get { return _allowNull; }
      set { SetField(ref _allowNull, value); }
    }

    /// <summary>
    /// Gets or sets the value that indicates whether this column can be sorted by clicking on the column header.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.AllowSorting", "The value that indicates whether this column can be sorted by clicking on the column header.")]
    [DefaultValue(true)]
    public bool AllowSorting
    {
      get { return _allowSorting; }
      set { SetField(ref _allowSorting, value); }
    }

    /// <summary>
    /// Gets or sets the type of filter to use for this column.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.AllowFiltering", "The type of filter to use for this column.")]
    [DefaultValue(AllowFiltering.Default)]
    public AllowFiltering AllowFiltering
    {
      get { return _allowFiltering; }
      set { SetField(ref _allowFiltering, value); }
    }

    /// <summary>
    /// Gets or sets the name of this column.
    /// </summary>
    [C1Category("Layout"), C1Description("DisplayColumn.Name", "The name of this column.")]
    [DefaultValue(null)]
    public string Name
    {
      get { return _name; }
      set { SetField(ref _name, value); }
    }

    /// <summary>
    /// Gets or sets the text of the column's header cell.
    /// </summary>
    [C1Category("Layout"), C1Description("DisplayColumn.Caption", "The text of the column's header cell.")]
    [DefaultValue(null)]
    public string Caption
    {
      get { return _caption; }
      set { SetField(ref _caption, value); }
    }

    /// <summary>
    /// Gets or sets the value that indicates whether a DisplayColumn is visible.
    /// </summary>
    [C1Category("Layout"), C1Description("DisplayColumn.Visible", "The value that indicates whether a DisplayColumn is visible.")]
    [DefaultValue(true)]
    public bool Visible
    {
      get { return _visible; }
      set { SetField(ref _visible, value); }
    }

    /// <summary>
    /// Gets or sets the value that indicates whether the user can resize this column with the mouse.
    /// </summary>
    [C1Category("Behavior"), C1Description("DisplayColumn.AllowResizing", "The value that indicates whether the user can resize this column with the mouse.")]
    [DefaultValue(true)]
    public bool AllowResizing
    {
      get { return _allowResizing; }
      set { SetField(ref _allowResizing, value); }
    }

    /// <summary>
    /// Gets or sets the value that determines how text is aligned in scrollable cells on this column.
    /// </summary>
    [C1Category("Appearance"), C1Description("DisplayColumn.TextAlign", "The value that determines how text is aligned in scrollable cells on this column.")]
    [DefaultValue(TextAlignEnum.GeneralCenter)]
    public TextAlignEnum TextAlign
    {
      get { return _textAlign; }
      set { SetField(ref _textAlign, value); }
    }

    /// <summary>
    /// Gets or sets the value that determines how images are aligned in scrollable cells on this column.
    /// </summary>
    [C1Category("Appearance"), C1Description("DisplayColumn.ImageAlign", "The value that determines how images are aligned in scrollable cells on this column.")]
    [DefaultValue(ImageAlignEnum.LeftCenter)]
    public ImageAlignEnum ImageAlign
    {
      get { return _imageAlign; }
      set { SetField(ref _imageAlign, value); }
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="propertyName">Name of the changed property.</param>
    protected void OnPropertyChanged(string propertyName = null)
    {
      // A null propertyName reaches handlers as is. ApplyDisplayColumnProperty then matches no
      // case and copies nothing.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Sets the value and raises OnPropertyChanged event (if the value really changed).
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <param name="v">The reference to the value.</param>
    /// <param name="value">The new value.</param>
    /// <param name="propertyName">Name of the property for OnPropertyChanged method. This is an optional argument that will be provided by the compiler if called from the property</param>
    /// <returns>True if the value was different from the previous value (OnPropertyChanged event was raised), otherwise false.</returns>
    internal bool SetField<T>(ref T v, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      // EqualityComparer<T>.Default compares strings and enums by value. Assigning an equal value,
      // including null over null, raises nothing and returns false.
      if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(v, value))
        return false;
      // The field is written before the event, so handlers that read the property see the new
      // value.
      v = value;
      OnPropertyChanged(propertyName);
      return true;
    }

    /// <summary>
    /// Copies twelve grid column settings through the public setters. Each value that differs
    /// raises its own PropertyChanged, and inside a DisplayColumnCollection its own ColumnChanged;
    /// equal values raise nothing. The column argument must not be null. This list must stay in
    /// step with ApplyDisplayColumn and ApplyDisplayColumnProperty.
    /// </summary>
    internal void LoadFromColumn(Column column)
    {
      Aggregate = column.Aggregate;
      AllowFiltering = column.AllowFiltering;
      AllowNull = column.AllowNull;
      AllowResizing = column.AllowResizing;
      AllowSorting = column.AllowSorting;
      Caption = column.Caption;
      GroupExpression = column.GroupExpression;
      ImageAlign = column.ImageAlign;
      Name = column.Name;
      TextAlign = column.TextAlign;
      Visible = column.Visible;
      // Width is copied last, so handlers reacting to the earlier changes still see the previous
      // width.
      Width = column.Width;
    }
  }
}
