// Stand-in for the input library's item styles (C1.Win.Input.Styles): the colours of one state of a
// drop-down item or button (StateElementStyle), an item's five states (ItemStyle<T>; written onto a
// framework style and its Hot, Pressed, HotPressed and Disabled sub-styles), a combo box item with
// its selection look (ComboBoxItemStyle, C1.Win.Input.SelectionView). Written from the parts' callers.
using System.Drawing;
using C1.Framework;
using C1.Win.Themes;

namespace C1.Win.Input
{
    /// <summary>How a selected item is marked: by its colours, or by a frame drawn around it.</summary>
    public enum SelectionView
    {
        Highlight,
        Exclusive,
    }
}

namespace C1.Win.Input.Styles
{
    /// <summary>Colours of an item in one state.</summary>
    public class StateElementStyle : BaseC1FrameworkStyle
    {
        public Color BackColor { get => (Color)GetProperty("BackColor"); set => SetProperty(value, "BackColor"); }
        public Color ForeColor { get => (Color)GetProperty("ForeColor"); set => SetProperty(value, "ForeColor"); }
        public Color BorderColor { get => (Color)GetProperty("BorderColor"); set => SetProperty(value, "BorderColor"); }
    }

    /// <summary>An item's states; written onto a framework style, each state onto its sub-style.</summary>
    public class ItemStyle<T> : BaseC1FrameworkStyle where T : BaseC1FrameworkStyle, new()
    {
        public ItemStyle()
        {
            Default = new T();
            Hot = new T();
            Pressed = new T();
            HotPressed = new T();
            Disabled = new T();
        }

        public T Default { get => (T)GetProperty("Default"); set => SetProperty(value, "Default"); }
        public T Hot { get => (T)GetProperty("Hot"); set => SetProperty(value, "Hot"); }
        public T Pressed { get => (T)GetProperty("Pressed"); set => SetProperty(value, "Pressed"); }
        public T HotPressed { get => (T)GetProperty("HotPressed"); set => SetProperty(value, "HotPressed"); }
        public T Disabled { get => (T)GetProperty("Disabled"); set => SetProperty(value, "Disabled"); }

        public override bool ApplyToStyle(Style style)
        {
            if (!base.ApplyToStyle(style)) return false;
            Default.ApplyToStyle(style);
            Hot.ApplyToStyle(style.Hot);
            Pressed.ApplyToStyle(style.Pressed);
            HotPressed.ApplyToStyle(style.HotPressed);
            Disabled.ApplyToStyle(style.Disabled);
            return true;
        }
    }

    /// <summary>A combo box item: its states and how the selected item is marked.</summary>
    public class ComboBoxItemStyle : ItemStyle<StateElementStyle>
    {
        public SelectionView SelectionView { get => (SelectionView)GetProperty("SelectionView"); set => SetProperty(value, "SelectionView"); }
    }
}
