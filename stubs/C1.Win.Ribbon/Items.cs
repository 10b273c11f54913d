// Stand-in for the ribbon's item classes that the part's files name (C1.Win.Ribbon): buttons, toggle
// buttons, separators, the drop-down base, the gallery, the application menu and the split button do
// their plain work; the editors the files only name in type tests and editor lists (combo box, date
// picker, numeric box ...) carry their kind and element only (no part's job uses them).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;

namespace C1.Win.Ribbon
{
    /// <summary>A button: its image and text; a click raises Click.</summary>
    [DefaultEvent("Click")]
    public class RibbonButton : RibbonIconItem
    {
        public RibbonButton() : this(string.Empty) { }
        public RibbonButton(string text) : this(text, null, null) { }

        public RibbonButton(string text, Image smallImage, Image largeImage = null) : base(smallImage, largeImage)
        {
            Text = text;
        }

        internal override void CreateXRibbonElement() => XRibbonElement = new XRibbonButton(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.Button;
        internal override string GetDisplayText() => Text;

        [DefaultValue("")]
        public string Text
        {
            get => XRibbonElement.Text ?? string.Empty;
            set { XRibbonElement.Text = value; XRibbonElement.UpdateContent(); }
        }

        [DefaultValue("")]
        public string KeyTip
        {
            get => SharedItem.KeyTip;
            set => SharedItem.KeyTip = value;
        }

        public event EventHandler Click;

        internal XRibbonButton XRibbonButton => (XRibbonButton)XRibbonElement;

        /// <summary>Raises Click and tells the ribbon.</summary>
        internal virtual void PerformClick()
        {
            if (IsDisposed || !Enabled) return;
            Click?.Invoke(this, EventArgs.Empty);
            RaiseRibbonEvent(RibbonEventType.Click);
        }

        public override void Load(XmlNode node, ISupportDeserialization rsh)
        {
            base.Load(node, rsh);
            Text = XmlUtil.Read(node, "text", string.Empty);
            KeyTip = XmlUtil.Read(node, "keyTip", string.Empty);
        }

        internal override void ExtraSaving(XmlWriter writer)
        {
            XmlUtil.Write(writer, "text", Text, string.Empty);
            XmlUtil.Write(writer, "keyTip", KeyTip, string.Empty);
            base.ExtraSaving(writer);
        }
    }

    /// <summary>A button that stays pressed until clicked again.</summary>
    public class RibbonToggleButton : RibbonButton
    {
        bool _pressed;

        public RibbonToggleButton() { }
        public RibbonToggleButton(string text) : base(text) { }

        internal override void CreateXRibbonElement() => XRibbonElement = new XRibbonToggleButton(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ToggleButton;

        internal XRibbonToggleButton ToggleButtonElement => (XRibbonToggleButton)XRibbonElement;

        [DefaultValue(false)]
        public bool Pressed
        {
            get => _pressed;
            set { _pressed = value; XRibbonElement.ApplyStyle(XRibbonElement.XStyleSet); }
        }

        internal override void PerformClick()
        {
            if (IsDisposed || !Enabled) return;
            Pressed = !Pressed;
            base.PerformClick();
        }
    }

    /// <summary>A check box (a toggle button of its own kind).</summary>
    public class RibbonCheckBox : RibbonToggleButton
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.CheckBox;
    }

    /// <summary>A radio button (a toggle button of its own kind).</summary>
    public class RibbonRadioButton : RibbonToggleButton
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.RadioButton;
    }

    /// <summary>A line between items.</summary>
    public class RibbonSeparator : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.Separator;

        internal override void CreateXRibbonElement() => XRibbonElement = new SeparatorElement(this);

        sealed class SeparatorElement : XRibbonElement
        {
            internal SeparatorElement(IRibbonItem item) : base(item) { }

            internal override void ApplyStyle(XStyleSet styleSet)
            {
                Style = styleSet[XDropDownStyles.PanelSeparator];
                bool inDropDown = GetParent<XRibbonDropDownPane>() != null;
                Width = inDropDown ? -1 : ScaleToDeviceDPI(1);
                Height = inDropDown ? ScaleToDeviceDPI(1) : -1;
            }
        }
    }

    /// <summary>An item with a drop-down listing its items.</summary>
    public abstract class RibbonDropDownBase : RibbonItemContainer
    {
        internal XRibbonDropDownBase XDropDown => (XRibbonDropDownBase)XRibbonElement;

        /// <summary>Opens or closes the drop-down.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DroppedDown
        {
            get => XDropDown.DroppedDown;
            set { if (value) XDropDown.OpenDropDown(); else XDropDown.CloseDropDown(); }
        }

        /// <summary>Sets up the drop-down of an item the designer adds to a collection (the stand-in's
        /// drop-down is made with the item, so there is nothing more to set).</summary>
        internal void InitDropDown(RibbonItemCollection collection) { }

        /// <summary>The items' elements are in the drop-down's pane.</summary>
        internal override ElementList GetElements(ItemListType listType) => listType == ItemListType.Items ? XDropDown.PaneElement.GetItemList(listType) : null;

        internal virtual void LoadAttributes(XmlNode node) { }
        internal virtual void SaveAttributes(XmlWriter writer) { }
        internal override void LoadExtraAttributes(XmlNode node) => LoadAttributes(node);
        internal override void SaveExtraAttributes(XmlWriter writer) => SaveAttributes(writer);
    }

    /// <summary>A gallery: a row of its items in the group, all of them (with its menu items) in its drop-down;
    /// one item is the selected one.</summary>
    public class RibbonGallery : RibbonItem, ISupportUiaContainer
    {
        int _selected = -1;

        public RibbonGallery()
        {
            Items = new RibbonItemCollection(this, ItemListType.Items);
            MenuItems = new RibbonItemCollection(this, ItemListType.ExtraItems);
            Items.Changed += (s, e) => XRibbonGallery.RefreshRow();
        }

        internal override void CreateXRibbonElement() => XRibbonElement = new XRibbonGallery(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.Gallery;

        internal XRibbonGallery XRibbonGallery => (XRibbonGallery)XRibbonElement;

        public RibbonItemCollection Items { get; }

        /// <summary>Items shown below the gallery's items in its drop-down.</summary>
        public RibbonItemCollection MenuItems { get; }

        [DefaultValue(true)]
        public bool GripHandleVisible { get; set; } = true;

        public event EventHandler SelectedIndexChanged;

        /// <summary>The index of the selected item (-1: none).</summary>
        [DefaultValue(-1)]
        public int SelectedIndex
        {
            get => _selected;
            set
            {
                if (value < -1 || value >= Items.Count) value = -1;
                if (_selected == value) return;
                _selected = value;
                XRibbonGallery.ApplyItemStyles();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>True when an item has the group name (any group name, for null).</summary>
        internal bool HasGroup(string name)
        {
            foreach (RibbonGalleryItem i in Items)
                if (!string.IsNullOrEmpty(i.GroupName) && (name == null || i.GroupName == name)) return true;
            return false;
        }

        public override RibbonItemCollectionBase GetItems(ItemListType listType) =>
            listType == ItemListType.Items ? Items : MenuItems;

        internal override ElementList GetElements(ItemListType listType) =>
            listType == ItemListType.Items ? XRibbonGallery.ItemElements : ((GalleryDropDownPane)XRibbonGallery.PaneElement).ExtraItemList;

        internal override bool IsValidItem(IRibbonItem item, ItemListType listType)
        {
            if (listType == ItemListType.Items) return item.TypeCode == RibbonItemTypeCode.GalleryItem;
            switch (item.TypeCode)
            {
                case RibbonItemTypeCode.Button:
                case RibbonItemTypeCode.ToggleButton:
                case RibbonItemTypeCode.Separator:
                case RibbonItemTypeCode.Label:
                case RibbonItemTypeCode.Menu:
                    return true;
            }
            return false;
        }

        /// <summary>Reads the gallery, its items and (inside menuItems) its menu items.</summary>
        public override void Load(XmlNode node, ISupportDeserialization rsh)
        {
            LoadCommon(node);
            GripHandleVisible = XmlUtil.Read(node, "gripHandleVisible", true);
            Items.ClearAndDisposeItems();
            MenuItems.ClearAndDisposeItems();
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "menuItems")
                    foreach (XmlNode c in n.ChildNodes) LoadChild(c, MenuItems, rsh);
                else
                    LoadChild(n, Items, rsh);
            }
            SelectedIndex = XmlUtil.Read(node, "selectedIndex", -1);
        }

        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("gallery");
            SaveCommon(writer);
            XmlUtil.Write(writer, "gripHandleVisible", GripHandleVisible, true);
            XmlUtil.Write(writer, "selectedIndex", SelectedIndex, -1);
            foreach (RibbonItem i in Items) i.Save(writer);
            if (MenuItems.Count > 0)
            {
                writer.WriteStartElement("menuItems");
                foreach (RibbonItem i in MenuItems) i.Save(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        static void LoadChild(XmlNode n, RibbonItemCollection items, ISupportDeserialization rsh)
        {
            if (n.NodeType != XmlNodeType.Element) return;
            var item = Create(n, rsh);
            items.Add(item);
            item.Load(n, rsh);
            rsh.RaiseItemDeserialized(new ItemDeserializedEventArgs(item));
        }

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer container) =>
            RibbonAutomationContainer.CreateItemsFromCollection(container, Items);
    }

    /// <summary>The application menu: the button left of the tabs and the list of entries it opens.</summary>
    public class RibbonApplicationMenu : RibbonItem
    {
        public RibbonApplicationMenu()
        {
            Items = new RibbonItemCollection(this, ItemListType.Items);
        }

        internal override void CreateXRibbonElement() => XRibbonElement = new XRibbonApplicationMenu(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ApplicationMenu;

        /// <summary>The owning ribbon (the menu is not in a collection).</summary>
        internal C1Ribbon Owner { get; set; }

        /// <summary>The entries of the menu's list (list items and buttons).</summary>
        public RibbonItemCollection Items { get; }

        [DefaultValue("")]
        public string Text
        {
            get => XRibbonElement.Text ?? string.Empty;
            set { XRibbonElement.Text = value; XRibbonElement.UpdateContent(); }
        }

        [DefaultValue("")]
        public string KeyTip
        {
            get => SharedItem.KeyTip;
            set => SharedItem.KeyTip = value;
        }

        /// <summary>The element that opens the menu.</summary>
        internal object DropDown => XRibbonElement;

        internal override ElementList GetElements(ItemListType listType) => ((XRibbonDropDownBase)XRibbonElement).PaneElement.GetItemList(listType);

        internal override bool IsValidItem(IRibbonItem item, ItemListType listType) =>
            listType == ItemListType.Items && (item.TypeCode == RibbonItemTypeCode.ListItem || item.TypeCode == RibbonItemTypeCode.Button || item.TypeCode == RibbonItemTypeCode.Separator);
    }

    /// <summary>A button with a menu: its button part raises Click, its arrow opens the menu.</summary>
    public class RibbonSplitButton : RibbonDropDownBase
    {
        internal override void CreateXRibbonElement() => XRibbonElement = new XRibbonSplitButton(this);
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.SplitButton;

        internal XRibbonSplitButton XRibbonSplitButton => (XRibbonSplitButton)XRibbonElement;

        [DefaultValue("")]
        public string Text
        {
            get => XRibbonElement.Text ?? string.Empty;
            set => XRibbonElement.Text = value;
        }

        [DefaultValue("")]
        public string KeyTip
        {
            get => SharedItem.KeyTip;
            set => SharedItem.KeyTip = value;
        }

        public event EventHandler Click;

        internal void PerformClick()
        {
            if (IsDisposed || !Enabled) return;
            Click?.Invoke(this, EventArgs.Empty);
            RaiseRibbonEvent(RibbonEventType.Click);
        }
    }

    /// <summary>A text box with its label (the stand-in shows the label; no part's job edits in it).</summary>
    public class RibbonTextBox : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.TextBox;

        [DefaultValue("")]
        public string Label
        {
            get => XRibbonElement.Text ?? string.Empty;
            set => XRibbonElement.Text = value;
        }

        [DefaultValue("")]
        public string Text { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeyTip
        {
            get => SharedItem.KeyTip;
            set => SharedItem.KeyTip = value;
        }
    }

    // Items the part's files name only in type tests and editor lists: their kind and their element.
    public class RibbonComboBox : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ComboBox;
        internal XRibbonElement ComboBoxElement => XRibbonElement;
    }

    public class RibbonDatePicker : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.DatePicker;
        internal XRibbonElement DatePickerElement => XRibbonElement;
    }

    public class RibbonNumericBox : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.NumericBox;
        internal XRibbonElement NumericBoxElement => XRibbonElement;

        [DefaultValue("")]
        public string Label
        {
            get => XRibbonElement.Text ?? string.Empty;
            set => XRibbonElement.Text = value;
        }
    }

    public class RibbonColorPicker : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ColorPicker;
    }

    public class RibbonFontComboBox : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.FontComboBox;
    }

    public class RibbonProgressBar : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ProgressBar;
    }

    public class RibbonTimePicker : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.TimePicker;
    }

    public class RibbonTrackBar : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.TrackBar;
    }

    public class RibbonControlHost : RibbonItem
    {
        internal override RibbonItemTypeCode GetItemTypeCode() => RibbonItemTypeCode.ControlHost;
    }
}
