/*
 * Split button that shows the current choice from a list of T values and opens that list in a
 * popup picker. Items go into the SelectionList built by CreateValueElement. When the bound value
 * changes, the matching list item becomes the pressed one and its text becomes the button text.
 * The arrow icon can be swapped for a themed image without changing its place among the children,
 * and the placement set through ImageFactory is kept until the popup is created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;

internal class DropDownSplitButton<T> : 
    BoundButton<T>
{
    #region Fields

    /// <summary>
    /// The list item shown as pressed, kept so its pressed state can be cleared when another item
    /// is chosen.
    /// </summary>
    Element _hot;
    PopupPlacement _dropDownAlignment;
    PickerPopup<T> _iconBox;
    IconElement _iconDirect;
    String _valueNoText;

    #endregion

    /// <summary>
    /// Инициализирует экземпляр
    /// </summary>
    public DropDownSplitButton()
        : base(null)
    {
        // Item text equal to this marker becomes a separator in AddItem.
        _valueNoText = "-";
        _iconDirect = IconElement.CreateElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.EditRuleCaption, 16));
        _iconDirect.Size = DrawingHelpers.DpiScaling.ScaleSize(_iconDirect.Size);
        Children.Add(_iconDirect);
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        // The theme's expand image is preferred; without one the catalog icon at 16 units is used.
        // The icon is replaced before base styling runs.
        if (styles?.Common.Icons.Expand != null)
            SetExpand(styles.Common.Icons.Expand, 16);
        else
            ReplaceArrowIcon(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.EditRuleCaption, 16));
        base.ApplyStyles(styles);
    }

    private void SetExpand(Image img, Int32 size)
    {
        C1BitmapIcon icon = new C1BitmapIcon(String.Empty, new Size(size, size), Color.Transparent, img);
        ReplaceArrowIcon(icon);
    }

    internal void ReplaceArrowIcon(C1Icon icon)
    {
        // The new icon is reinserted at the old index, so it keeps its position in layout order.
        int index = Children.IndexOf(_iconDirect);
        Children.Remove(_iconDirect);
        _iconDirect = IconElement.CreateElement(icon);
        _iconDirect.Size = DrawingHelpers.DpiScaling.ScaleSize(_iconDirect.Size);
        Children.Insert(index, _iconDirect);
    }

    /// <summary>
    /// Возвращает/задает индекс текущего выбранного элемента
    /// </summary>
    public Int32 SelectedIndex
    {
        get
        {
            return ListElement.SelectedIndex;
        }
        set
        {
            ListElement.SelectedIndex = value;
        }
    }

    /// <summary>
    /// Возвращает/задает тип размещения всплывающей области относительно выпадающего списка
    /// </summary>
    public PopupPlacement ImageFactory
    {
        get
        {
            return _dropDownAlignment;
        }
        set
        {
            // Stored so CreateEditor can apply it to a popup created later; a popup that already
            // exists is updated at once.
            _dropDownAlignment = value;
            if (_iconBox != null)
                _iconBox.Placement = value;
        }
    }

    /// <summary>
    /// Добавляет текстовый элемент в список
    /// </summary>
    public void AddItem(T value, String text)
    {
        // For example AddItem(x, "-") adds a separator and drops x.
        if (text == _valueNoText)
        {
            ListElement.Add(new ListSeparator<T>());
            return;
        }
        ListElement.Add(new ListItem<T>(value, text));
    }

    /// <summary>
    /// Добавляет перечисление текстовых элементов в список
    /// </summary>
    public void AddItems(IEnumerable<KeyValuePair<T, string>> items)
    {
        // A null sequence adds nothing.
        if (items != null)
            foreach (var item in items)
            {
                this.AddItem(item.Key, item.Value);
            }
    }

    /// <summary>
    /// Очищает список
    /// </summary>
    public void Clear()
    {
        ListElement.Clear();
    }

    SelectionList<T> ListElement
    {
        get
        {
            // The cast holds because CreateValueElement returns a SelectionList<T>.
            return (SelectionList<T>)ValueElement;
        }
    }

    protected override void OnValueModelChanged(Object sender, EventArgs e)
    {
        // When the list's current editor is not a ListItem<T>, the pressed item and the button
        // text stay as they were.
        ListItem<T> chblem = ListElement.ValueEditor as ListItem<T>;
        if (chblem != null)
        {
            if (_hot != null)
                _hot.IsPressed = false;
            _hot = chblem;
            _hot.IsPressed = true;
            Text = chblem.Text;
        }
        base.OnValueModelChanged(sender, e);
    }
    
    protected override void LayoutChildren(Graphics g)
    {
        base.LayoutChildren(g);
        // Two-pass layout: any width left after the first pass is given to the text element, then
        // the children are laid out again.
        int delta = ElementExtensions.GetRemainingWidth(this);
        if (delta != 0)
        {
            GetTextElement().Width += delta;
            base.LayoutChildren(g);
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        // After base click handling, the current list item is marked pressed again.
        Element element = this.ListElement.ValueEditor as Element;
        if (element != null)
            element.IsPressed = true;
    }

    protected override ElementBehavior CreateEditor()
    {
        // The popup is built over the same list element and receives the stored placement.
        _iconBox = new PickerPopup<T>(this, (IEditorContainer<T>)ValueElement);
        _iconBox.Placement = ImageFactory;
        return _iconBox;
    }

    protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s == null ? null : s.Buttons.SplitButton;
    }
    protected override IValueEditor<T> CreateValueElement()
    {
        return new SelectionList<T>();
    }

    protected override AccessibleRole AccessibleRoleValue
    {
        get { return AccessibleRole.SplitButton; }
    }
}
