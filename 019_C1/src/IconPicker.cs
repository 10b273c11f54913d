/*
 * Button that picks one icon set from a fixed list grouped under text headers, and shows the first
 * icon of the chosen set on itself. SelectedIcon converts between list positions and IconListKey
 * values by skipping the header rows, and Text maps to and from the enum names. When the bound
 * value changes, the button image and the pressed list item are updated.
 */
using System;
using System.Collections.Generic;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using o=C1.Win.RulesManager.Localization;

internal class IconPicker : BoundButton<IList<C1Icon>>
{
    Element _hot;
    BitmapIconElement _icon;

    public IconPicker()
        : base(null)
    {
        Name = "Icons";
        _icon = (BitmapIconElement)IconElement.CreateElement(IconExtensions.ToBitmapIcon(IconCatalog.Instance.DefaultIcon, ShowAsMonochrome.Always, Stretch.Fill));
        _icon.Size = DrawingHelpers.DpiScaling.ScaleSize(_icon.Size);
        Children.Add(_icon);
    }

    public Int32 SelectedIndex
    {
        get
        {
            return ((SelectionList<IList<C1Icon>>)ValueElement).SelectedIndex;
        }
        set
        {
            ((SelectionList<IList<C1Icon>>)ValueElement).SelectedIndex = value;
        }
    }

    public IconListKey SelectedIcon
    {
        get
        {
            Int32 i = SelectedIndex;
            // Each header row, at list index 1, 6, 10 and 14, is skipped by one decrement; e.g.
            // index 7 becomes 6, then 5, giving key 5, and index 18 gives key 14.
            if (i > 0) i--;
            if (i > 4) i--;
            if (i > 7) i--;
            if (i > 10) i--;
            return (IconListKey)i;
        }
        set
        {
            Int32 i = (Int32)value;
            // The reverse mapping: key 5 passes the 0 and 4 thresholds, so it becomes list index
            // 5+2 = 7.
            if ((Int32)value > 0) i++;
            if ((Int32)value > 4) i++;
            if ((Int32)value > 7) i++;
            if ((Int32)value > 10) i++;
            SelectedIndex = i;
        }
    }

    protected override void OnValueModelChanged(System.Object sender, EventArgs e)
    {
        // A null value is the first, empty entry and shows the default icon in monochrome;
        // otherwise the set's first icon, which must be a C1BitmapIcon, is shown in color.
        if (Value != null)
        {
            _icon.ShowAsMonochrome = false;
            _icon.Source = ((C1BitmapIcon)Value[0]).Source;
        }
        else
        {
            _icon.Source = IconCatalog.Instance.DefaultIcon;
            _icon.ShowAsMonochrome = true;
        }
        // The pressed state moves from the previously shown item to the current one.
        IconListItem chblem = ((SelectionList<IList<C1Icon>>)ValueElement).ValueEditor as IconListItem;
        if (chblem != null)
        {
            if (_hot != null)
                _hot.IsPressed = false;
            _hot = chblem;
            _hot.IsPressed = true;
        }
        base.OnValueModelChanged(sender, e);
    }

    protected override IValueEditor<IList<C1Icon>> CreateValueElement()
    {
        SelectionList<IList<C1Icon>> list = new SelectionList<IList<C1Icon>>();
        // Index 0 is the entry without icons; the StyledTextElement rows are headers that
        // SelectedIcon skips.
        list.Add(new IconListItem(null));
        list.Add(new StyledTextElement(o.Strings.Directional));
        list.Add(new IconListItem(IconCatalog.Instance.TriangleIcons));
        list.Add(new IconListItem(IconCatalog.Instance.Arrow3Icons));
        list.Add(new IconListItem(IconCatalog.Instance.Arrow4Icons));
        list.Add(new IconListItem(IconCatalog.Instance.Arrow5Icons));
        list.Add(new StyledTextElement(o.Strings.Shapes));
        list.Add(new IconListItem(IconCatalog.Instance.TrafficLightIcons));
        list.Add(new IconListItem(IconCatalog.Instance.RimmedTrafficLightIcons));
        list.Add(new IconListItem(IconCatalog.Instance.SignIcons));
        list.Add(new StyledTextElement(o.Strings.Indicators));
        list.Add(new IconListItem(IconCatalog.Instance.SymbolIcons));
        list.Add(new IconListItem(IconCatalog.Instance.UncircledSymbolIcons));
        list.Add(new IconListItem(IconCatalog.Instance.FlagIcons));
        list.Add(new StyledTextElement(o.Strings.Ratings));
        list.Add(new IconListItem(IconCatalog.Instance.StarIcons));
        list.Add(new IconListItem(IconCatalog.Instance.QuarterIcons));
        list.Add(new IconListItem(IconCatalog.Instance.BoxIcons));
        list.Add(new IconListItem(IconCatalog.Instance.RatingIcons));
        // Start on the empty entry and record it as pressed, so the first value change can unpress
        // it.
        list.SelectedIndex = 0;
        _hot = (Element)list.ValueEditor;
        return list;
    }

    protected override String Text
    {
        get
        {
            return SelectedIcon.ToString();
        }
        set
        {
            // The position of a matching name is cast to the enum, which relies on IconListKey
            // values matching their positions; an unknown name selects None.
            String[] names = Enum.GetNames(typeof(IconListKey));
            for (Int32 i = 0; i < names.Length; i++)
            {
                if (names[i] == value)
                {
                    SelectedIcon = (IconListKey)i;
                    return;
                }
            }
            SelectedIcon = IconListKey.None;
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        Element element = ((SelectionList<IList<C1Icon>>)ValueElement).ValueEditor as Element;
        if (element != null)
            element.IsPressed = true;
    }

    protected override ElementBehavior CreateEditor()
    {
        // The popup is built over the list element.
        return new FlippedPopup(this, (Element)ValueElement);
    }

    protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s?.Buttons.ImageButton;
    }
}
