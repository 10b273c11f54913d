// Stand-in for the maker's UI Automation items (C1.Win.Accessibility.Items): one item class per UIA
// control type, each built from the parts its caller hands it (see UiaItem).
using System.Windows.Automation;

namespace C1.Win.Accessibility.Items
{
    public class UiaButton : UiaItem
    {
        public UiaButton(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Button.Id;
    }

    /// <summary>
    /// A button with the toggle pattern (UIA reports toggle buttons as buttons).
    /// </summary>
    public class UiaToggleButton : UiaItem
    {
        public UiaToggleButton(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Button.Id;
    }

    public class UiaCheckBox : UiaItem
    {
        public UiaCheckBox(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.CheckBox.Id;
    }

    public class UiaText : UiaItem
    {
        public UiaText(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Text.Id;
    }

    public class UiaSpinner : UiaItem
    {
        public UiaSpinner(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Spinner.Id;
    }

    public class UiaThumb : UiaItem
    {
        public UiaThumb(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Thumb.Id;
    }

    public class UiaScrollBar : UiaItem
    {
        public UiaScrollBar(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.ScrollBar.Id;
    }

    public class UiaSplitButton : UiaItemContainer
    {
        public UiaSplitButton(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.SplitButton.Id;
    }

    public class UiaComboBox : UiaItemContainer
    {
        public UiaComboBox(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.ComboBox.Id;
    }

    public class UiaGroup : UiaItemContainer
    {
        public UiaGroup(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Group.Id;
    }

    public class UiaList : UiaItemContainer
    {
        public UiaList(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.List.Id;
    }

    public class UiaListItem : UiaItemContainer
    {
        public UiaListItem(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.ListItem.Id;
    }

    public class UiaMenuItem : UiaItemContainer
    {
        public UiaMenuItem(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.MenuItem.Id;
    }

    public class UiaPane : UiaItemContainer
    {
        public UiaPane(UiaItemContainer parent, params object[] parts) : base(parent, parts) { }
        protected override int UiaControlType => ControlType.Pane.Id;
    }
}
