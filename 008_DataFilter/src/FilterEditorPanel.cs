/*
 * Edits one filter condition as a row of three parts docked left to right: a property list, an
 * operation list and a value editor built for the chosen property's type. Selections flow into the
 * shared FilterCondition. The property list resets the value and sets the property name, the
 * operation list parses its item into a FilterOperation, and the value editor converts its value
 * to the property type. SetFilter pushes a condition back in and rebuilds the operation list and
 * value editor only when the property or operation differs from the cached expression. The
 * _updating flag makes SetFilter ignore calls made while the value is being reset.
 */
using C1.DataCollection;
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DockStyle = System.Windows.Forms.DockStyle;
using RuntimeStrings = C1.Win.DataFilter.Localization.RtStrings.RuntimeStrings;

class FilterEditorPanel : FilterEditorElement
{
    #region fields

    /// <summary>
    /// Cached by HostEditor on the first non-null lookup; CreateValueEditor reads this field
    /// directly when a property is selected.
    /// </summary>
    private FilterEditorControl _host;
    private FilterCondition _filter;
    private readonly PropertyListControl _propertyList;
    private readonly OperationListControl _operationList;
    private readonly DockPanel _editorPanel;
    private IValueEditor _valueEditor;
    /// <summary>
    /// Expression last built from a filter; SetFilter compares its property name and operation with
    /// the incoming filter to decide whether a rebuild is needed.
    /// </summary>
    private C1.DataFilter.OperationExpression _expression;
    /// <summary>
    /// Set only around the value reset in PropertyList_SelectedItemChanged; while it is true,
    /// SetFilter returns without doing anything.
    /// </summary>
    private bool _updating;

    #endregion

    #region ctor

    public FilterEditorPanel()
    {
        // Order matters: properties load before operations, and both lists exist before
        // CreateValueEditor runs. With no filter yet, the operation list holds every
        // FilterOperation name and the value editor is a disabled string editor.
        InitializeElement();

        _propertyList = new PropertyListControl();
        _propertyList.SelectedItemChanged += PropertyList_SelectedItemChanged;
        AddChild(_propertyList, DockStyle.Left);
        LoadProperties();

        _operationList = new OperationListControl();
        _operationList.ShowValue = true;
        _operationList.SelectedItemChanged += OperationList_SelectedItemChanged;
        LoadOperations();
        AddChild(_operationList, DockStyle.Left);

        _editorPanel = new DockPanel();
        AddChild(_editorPanel, DockStyle.Left);

        CreateValueEditor();
        RefreshElement();
    }

    #endregion

    #region event handlers

    private void PropertyList_SelectedItemChanged(object sender, EventArgs e)
    {
        _propertyList.AutoWidth = true;
        string propertyName = _propertyList.SelectedProperty?.PropertyName;

        // The old value is cleared first because it was typed for the previous property; the guard
        // makes any SetFilter call during that reset a no-op.
        _updating = true;
        _filter.Value = null;
        _updating = false;

        _filter.PropertyName = propertyName;
    }

    private void OperationList_SelectedItemChanged(object sender, EventArgs e)
    {
        if (_filter != null && _operationList.SelectedItem != null)
        {
            // Item values are FilterOperation member names, as LoadOperations produces them, so
            // the parse succeeds. A null filter or an empty selection leaves the condition
            // untouched.
            _filter.Operation = (FilterOperation)Enum.Parse(typeof(FilterOperation), _operationList.SelectedItem.Value);
        }
    }

    private void ValueEditor_ValueChanged(object sender, EventArgs e)
    {
        PropertyItem property = _propertyList.SelectedProperty;
        // Nullable property types are unwrapped, so a value of the underlying type counts as an
        // exact match.
        Type propertyType = property == null ? null : TypeHelper.GetUnderlyingType(property.Property.PropertyType);

        // A null editor value or a missing property leaves the filter's value unchanged.
        if (propertyType != null && _valueEditor.Value != null)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
            Type valueType = _valueEditor.Value.GetType();

            // Tried in order: a value of the same type is stored as is; a type the converter
            // accepts is converted, so a string "5" for an int property becomes 5 through
            // Int32Converter; DBNull is stored as DBNull.Value. Any other type is ignored.
            if (valueType == propertyType)
            {
                _filter.Value = _valueEditor.Value;
                return;
            }

            if (converter.IsValid(valueType) || converter.CanConvertFrom(valueType))
            {
                _filter.Value = converter.ConvertFrom(_valueEditor.Value);
                return;
            }

            if (valueType == typeof(DBNull))
            {
                _filter.Value = DBNull.Value;
            }
        }
    }

    #endregion

    #region properties

    private FilterEditorControl HostEditor
    {
        get
        {
            // Looked up again on each access until the host control is a FilterEditorControl, then
            // kept; it stays null while there is none.
            if ((object)_host == null)
            {
                _host = HostControl as FilterEditorControl;
            }
            return _host;
        }
    }

    #endregion

    #region implementation

    private void LoadOperations()
    {
        List<string> operations = Enum.GetNames(typeof(FilterOperation)).ToList();

        // Without a property name, every FilterOperation name is offered.
        if (!string.IsNullOrEmpty(_filter?.PropertyName))
        {
            Type propertyType = _propertyList.SelectedProperty?.Property.PropertyType;
            Type type = propertyType == null ? null : TypeHelper.GetUnderlyingType(propertyType);
            // A property with no resolvable type is treated as text.
            if (type == null)
            {
                type = typeof(string);
            }

            switch (Type.GetTypeCode(type))
            {
                // Object types keep the full list. Booleans get equality only, text gets the text
                // operations, and every other type code, such as numbers and dates, gets the
                // comparison set.
                case TypeCode.Object:
                    break;
                case TypeCode.Boolean:
                    operations = new List<string>() { "Equal", "NotEqual" };
                    break;
                case TypeCode.Char:
                case TypeCode.String:
                    operations = new List<string>() { "EqualText", "NotEqualText", "Contains", "StartsWith", "EndsWith", "IsOneOf" };
                    break;
                default:
                    operations = new List<string>() { "Equal", "NotEqual", "GreaterThan", "GreaterThanOrEqual", "LessThan", "LessThanOrEqual" };
                    break;
            }
        }

        IEnumerable<OperationItem> items = operations.Select(x => new OperationItem() { Text = GetOperationText(x), Value = x });
        _operationList.SetItems(items);

        // Keeps the filter's current operation selected when the new list still contains it.
        if (_filter != null)
        {
            string operation = _filter.Operation.ToString();
            if (_operationList.ContainsValue(operation))
            {
                _operationList.SetSelectedValue(operation);
            }
        }

        // && binds tighter than ||, so the first item is reselected when nothing is selected or
        // the selection is not in the new list. For example, Contains becomes Equal after
        // switching from a string property to an int property.
        if (_operationList.SelectedItem != null && !operations.Contains(_operationList.SelectedItem.Value) || _operationList.SelectedItem == null)
        {
            _operationList.SelectedItem = items.FirstOrDefault();
        }
    }

    private void CreateValueEditor()
    {
        // The old editor's handler is detached before disposal so that editor can no longer write
        // into the filter.
        if (_valueEditor != null)
        {
            _valueEditor.ValueChanged -= ValueEditor_ValueChanged;
            _valueEditor.Dispose();
        }

        _editorPanel.Children.Clear();

        if (!string.IsNullOrEmpty(_filter?.PropertyName))
        {
            Type propertyType = _propertyList.SelectedProperty?.Property.PropertyType;
            Type type = propertyType == null ? null : TypeHelper.GetUnderlyingType(propertyType);

            CustomEditorEventArgs args = new CustomEditorEventArgs() { PropertyName = _filter.PropertyName, PropertyType = type };
            // The host gets the first chance to supply a custom control for the property; if it
            // does, no built-in editor is made.
            _host.OnCustomEditor(args);

            if ((object)args.Control != null)
            {
                _valueEditor = new ValueEditorAdapter(args.Control);
            }
            else
            {
                if (type == null)
                {
                    type = typeof(string);
                }

                // Built-in editors by type code: a check box for booleans, a date editor for
                // dates, a numeric editor for all integer and floating types, and a text editor
                // for everything else.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        _valueEditor = new ValueEditorAdapter(new CheckBoxValueEditor());
                        break;
                    case TypeCode.DateTime:
                        _valueEditor = new ValueEditorAdapter(new DateValueEditor());
                        break;
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        _valueEditor = new ValueEditorAdapter(new NumericValueEditor(type));
                        break;
                    default:
                        _valueEditor = new ValueEditorAdapter(new TextValueEditor(type));
                        break;
                }
            }
        }
        else
        {
            _valueEditor = new ValueEditorAdapter(new TextValueEditor(typeof(string)));
        }

        // Every new editor starts disabled; SetFilter enables it once the filter has a property
        // name.
        _valueEditor.Enabled = false;
        _valueEditor.ValueChanged += ValueEditor_ValueChanged;

        // Theming is skipped when the panel is not yet inside a host, as during construction;
        // ApplyTheme styles the editor later.
        FilterEditorHost host = Host;
        if ((object)host != null)
        {
            IDropDownValueEditor dropDownEditor = _valueEditor as IDropDownValueEditor;
            if (dropDownEditor != null)
            {
                dropDownEditor.ApplyTheme(host.Theme.GetThemeProvider());
            }
            _valueEditor.ApplyStyle(host.Theme);
        }

        _editorPanel.AddChild(_valueEditor as Element, DockStyle.Fill);
    }

    public void SetFilter(FilterCondition filter)
    {
        if (!_updating)
        {
            _filter = filter;

            // The rebuild runs on first use or when the property or operation changed since the
            // cached expression; a change of value alone only updates the editor below.
            if (_filter == null || _expression == null || _filter.PropertyName != _expression.PropertyName || _filter.Operation != _expression.FilterOperation)
            {
                // The new expression is cached here so the next call can compare against it.
                _expression = filter.GetExpression() as C1.DataFilter.OperationExpression;
                LoadProperties();
                _propertyList.SelectPropertyByName(filter.PropertyName);
                CreateValueEditor();
                _valueEditor.Enabled = !string.IsNullOrEmpty(_filter.PropertyName);
                LoadOperations();
            }

            // The value is pushed into the editor on every accepted call, whether or not a rebuild
            // happened.
            _valueEditor.Value = filter.Value;
        }
    }

    public void LoadProperties()
    {
        // With no host or no properties, the current list is kept as is.
        IEnumerable<PropertyItem> properties = HostEditor?.GetProperties();
        if (properties != null)
        {
            _propertyList.SetProperties(properties);
        }
    }

    private string GetOperationText(string operation)
    {
        // The localized lookup result is returned as is, unless it equals one of the listed
        // operation names; in that case the matching RuntimeStrings property supplies the text.
        string text = RuntimeStrings.GetString(operation);
        switch (text)
        {
            case "Equal":
                return RuntimeStrings.Equal;
            case "NotEqual":
                return RuntimeStrings.NotEqual;
            case "GreaterThan":
                return RuntimeStrings.GreaterThan;
            case "GreaterThanOrEqual":
                return RuntimeStrings.GreaterThanOrEqual;
            case "LessThan":
                return RuntimeStrings.LessThan;
            case "LessThanOrEqual":
                return RuntimeStrings.LessThanOrEqual;
            case "EqualText":
                return RuntimeStrings.EqualText;
            case "NotEqualText":
                return RuntimeStrings.NotEqualText;
            case "StartsWith":
                return RuntimeStrings.StartsWith;
            case "EndsWith":
                return RuntimeStrings.EndsWith;
            case "IsOneOf":
                return RuntimeStrings.IsOneOf;
            default:
                return text;
        }
    }

    #endregion

    #region themes

    public override void ApplyTheme(FilterEditorTheme theme)
    {
        // Restyles the row, both drop-down lists and the current value editor; drop-down editors
        // also get the theme provider for their pop-up.
        theme.OperationNode.ApplyToStyle(Style);
        _propertyList.ApplyDropDownStyle(theme.OperationNode.PropertyList);
        _operationList.ApplyDropDownStyle(theme.OperationNode.OperationList);
        _valueEditor.ApplyStyle(theme);

        IDropDownValueEditor dropDownEditor = _valueEditor as IDropDownValueEditor;
        if (dropDownEditor != null)
        {
            dropDownEditor.ApplyTheme(theme.GetThemeProvider());
        }
    }

    protected override BaseItemStyle GetRemoveGlyph()
    {
        // Glyphs are read from the host's theme on each call, so they follow theme changes.
        return Host.Theme.OperationNode.RemoveGlyph;
    }

    protected override BaseItemStyle GetDragGlyph()
    {
        return Host.Theme.OperationNode.DragGlyph;
    }

    #endregion
}
