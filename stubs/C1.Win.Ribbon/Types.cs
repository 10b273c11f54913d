// Stand-in for the ribbon's enums, interfaces and small event types (C1.Win.Ribbon): the values and
// members the part's files use, plus the ones the stand-in ribbon needs to host them.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.Ribbon
{
    /// <summary>The kind of a ribbon item (what the XML element of the item is, what a collection accepts).</summary>
    public enum RibbonItemTypeCode
    {
        Button, CheckBox, ColorPicker, ComboBox, ControlHost, DatePicker, FontComboBox, Gallery, GalleryItem,
        Label, ListItem, Menu, NumericBox, ProgressBar, RadioButton, Separator, SplitButton, TextBox,
        TimePicker, ToggleButton, ToggleGroup, TrackBar, ApplicationMenu, BackstageView, BackstageTab, Group, Tab, Ribbon,
    }

    /// <summary>The lists an item keeps (its items, and the extra items of a drop-down).</summary>
    public enum ItemListType { Items, ExtraItems }

    /// <summary>The group sizes at which an item stays visible.</summary>
    public enum SupportedGroupSizing { Any, LargeOnly, MediumOnly, SmallOnly }

    /// <summary>Position of an item's text and image.</summary>
    public enum TextImageRelation { Automatic, ImageAboveText, ImageBeforeText, Overlay }

    /// <summary>Position of a gallery item's text and image.</summary>
    public enum GalleryItemTextImageRelation { ImageAboveText, ImageBeforeText }

    /// <summary>Size of the items of a drop-down.</summary>
    public enum ItemSize { Auto, Small, Large }

    /// <summary>Where a drop-down opens relative to its owner.</summary>
    public enum DropDownAlignment { Default, Left, Center, Right }

    /// <summary>How a group lays its items out: large images (Default), smaller steps, or collapsed to one button.</summary>
    public enum GroupSizing { Default, Medium, Small, CollapsedGalleries, Collapsed }

    /// <summary>The caption buttons of a form.</summary>
    public enum FormButtonStyle { Minimize, Maximize, Close }

    /// <summary>Events an item reports to its ribbon.</summary>
    public enum RibbonEventType { Click }

    /// <summary>A ribbon item, tab, group or the ribbon itself.</summary>
    public interface IRibbonItem
    {
        RibbonItemTypeCode TypeCode { get; }
        IRibbonControl RibbonControl { get; }
    }

    /// <summary>A visual element that shows a ribbon item.</summary>
    public interface IRibbonElement
    {
        IRibbonItem RibbonItem { get; }
    }

    /// <summary>The control that shows ribbon items and their look.</summary>
    public interface IRibbonControl
    {
        XStyleSet XStyleSet { get; }
    }

    /// <summary>An item that hosts menu items in its drop-down.</summary>
    public interface IRibbonMenuHost { }

    /// <summary>The reader of a ribbon layout, told about each item it has read.</summary>
    public interface ISupportDeserialization
    {
        void RaiseItemDeserialized(ItemDeserializedEventArgs e);
    }

    /// <summary>The designer of the ribbon, told before and after a collection changes.</summary>
    public interface IRibbonClientDesigner
    {
        void Changing(object component, PropertyDescriptor member);
        void Changed(object component, PropertyDescriptor member);
    }

    /// <summary>An entry of a backstage menu: whether it is selected, opens a page and its page has the keyboard; ShowPage shows its page.</summary>
    public interface RibbonDropDownItem
    {
        event EventHandler ItemSelected;
        bool IsSelected { get; set; }
        bool HasPage { get; }
        bool PageHasFocus { get; }
        void ShowPage();
    }

    public class ItemDeserializedEventArgs : EventArgs
    {
        public ItemDeserializedEventArgs(RibbonItem item) { Item = item; }
        public RibbonItem Item { get; }
    }

    public delegate void ItemDeserializedEventHandler(object sender, ItemDeserializedEventArgs e);

    public class RibbonEventArgs : EventArgs
    {
        public RibbonEventArgs(IRibbonItem item, RibbonEventType type) { Item = item; EventType = type; }
        public IRibbonItem Item { get; }
        public RibbonEventType EventType { get; }
    }

    public delegate void RibbonEventHandler(object sender, RibbonEventArgs e);

    /// <summary>The accessibility (MSAA) description of a ribbon element.</summary>
    internal interface IAccessibleElement
    {
        Element Element { get; }
        AccessibleObject AccessibleObject { get; }
        AccessibleRole AccessibleRole { get; }
        string Name { get; }
        string Value { get; set; }
        AccessibleStates AccessibleStates { get; }
        ArrayList AccessibleChildren { get; }
        string DefaultAction { get; }
        void DoDefaultAction();
        void ClearHelper();
    }

    /// <summary>The AccessibleObject of an accessible ribbon element.</summary>
    internal class ElementAccessibleObject : AccessibleObject
    {
        readonly IAccessibleElement _owner;

        public ElementAccessibleObject(IAccessibleElement owner) { _owner = owner; }

        public override AccessibleRole Role => _owner.AccessibleRole;
        public override string Name { get => _owner.Name; set { } }
        public override string Value { get => _owner.Value; set => _owner.Value = value; }
        public override AccessibleStates State => _owner.AccessibleStates;
        public override string DefaultAction => _owner.DefaultAction;
        public override void DoDefaultAction() => _owner.DoDefaultAction();

        public override System.Drawing.Rectangle Bounds
        {
            get
            {
                var e = _owner.Element;
                var v = e?.HostView;
                return v == null || !v.IsHandleCreated ? System.Drawing.Rectangle.Empty : v.RectangleToScreen(v.GetBounds(e));
            }
        }

        public override int GetChildCount() => _owner.AccessibleChildren?.Count ?? 0;

        public override AccessibleObject GetChild(int index)
        {
            var c = _owner.AccessibleChildren;
            return c != null && index >= 0 && index < c.Count ? (c[index] as IAccessibleElement)?.AccessibleObject : null;
        }
    }
}
