// Stand-in for the ribbon's visual elements (C1.Win.Ribbon.XRibbonElement and the elements of buttons,
// labels, list items, gallery items and groups): each shows one item's image and text in the ribbon's
// element framework, takes the item's clicks, shows the item's key tip while the ribbon shows key
// tips, and describes itself to accessibility.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.Ribbon
{
    /// <summary>The element of a ribbon item: a row of parts (image, text ...).</summary>
    public class XRibbonElement : RowPanel, IRibbonElement, IAccessibleElement
    {
        string _keyTip = string.Empty;
        ElementAccessibleObject _accessible;
        bool _contextPressed;
        internal ImageElement ImagePart;
        internal TextElement TextPart;

        public XRibbonElement(IRibbonItem item)
        {
            RibbonItem = item;
        }

        public IRibbonItem RibbonItem { get; }

        /// <summary>Raised when the element becomes hot or stops being hot.</summary>
        public event EventHandler IsHotChanged;

        internal C1Ribbon Ribbon => RibbonItem?.RibbonControl as C1Ribbon;

        internal XStyleSet XStyleSet => RibbonItem?.RibbonControl?.XStyleSet ?? C1Ribbon.DefaultStyleSet;

        /// <summary>The text the element shows.</summary>
        public virtual string Text
        {
            get => TextPart?.Text;
            set
            {
                if (TextPart == null) { TextPart = new MnemonicText(this); UpdateContent(); }
                TextPart.Text = value;
                TextPart.Visible = !string.IsNullOrEmpty(value);
            }
        }

        public override string UiaName => string.IsNullOrEmpty(Text) ? base.UiaName : Text;

        /// <summary>The keys (upper case) that reach the element while key tips are shown.</summary>
        internal string KeyTip
        {
            get => _keyTip;
            set { _keyTip = value ?? string.Empty; Invalidate(); }
        }

        /// <summary>True while the ribbon shows key tips and the element has one.</summary>
        internal bool KeyTipDisplayed => _keyTip.Length > 0 && Ribbon != null && Ribbon.KeyTipsShown;

        /// <summary>Puts the item's image and text parts in the element (the kinds of element place them).</summary>
        internal virtual void UpdateContent() { }

        /// <summary>Fills a panel with an image part and a text part, the image first.</summary>
        internal void PlaceParts(Element panel, Image image)
        {
            if (ImagePart == null) ImagePart = new ImageElement();
            if (TextPart == null) TextPart = new MnemonicText(this);
            ImagePart.Image = image;
            ImagePart.Visible = image != null;
            TextPart.Visible = !string.IsNullOrEmpty(TextPart.Text);
            if (ImagePart.Parent != panel || TextPart.Parent != panel)
            {
                panel.Children.Remove(ImagePart);
                panel.Children.Remove(TextPart);
                panel.Children.Insert(0, ImagePart);
                panel.Children.Insert(1, TextPart);
            }
        }

        protected override void OnStateChanged(ElementFlags flags)
        {
            base.OnStateChanged(flags);
            if (((flags & ElementFlags.Hot) != 0) != IsHot)
                IsHotChanged?.Invoke(this, EventArgs.Empty);
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<XView, Element[]> s_keyboardHot =
            new System.Runtime.CompilerServices.ConditionalWeakTable<XView, Element[]>();

        /// <summary>Makes an element hot (or not) from the keyboard: one element of a view is hot this way at a time.</summary>
        public static void SetHot(Element element, bool hot)
        {
            if (element == null) return;
            var view = element.HostView;
            if (view != null)
            {
                var last = s_keyboardHot.GetValue(view, v => new Element[1]);
                if (hot && last[0] != null && last[0] != element) last[0].IsHot = false;
                last[0] = hot ? element : last[0] == element ? null : last[0];
            }
            element.IsHot = hot;
        }

        internal void InvalidateParent(bool layout) => (Parent ?? this).Invalidate(layout);

        /// <summary>Clicks the element from code or the keyboard.</summary>
        public void PerformClick() => OnClick(EventArgs.Empty);

        public virtual bool IsDraggable => true;

        /// <summary>Applies the look of a style set to the element.</summary>
        internal virtual void ApplyStyle(XStyleSet styleSet) { }

        /// <summary>Lays the element out for a group size (large or small images), with the style set's look.</summary>
        internal virtual void ApplyGroupSizing(GroupSizing sizing, XStyleSet styleSet) => ApplyStyle(styleSet);

        /// <summary>Closes the drop-down part of the element (elements with one override).</summary>
        internal virtual void CollapseDownPart() { }

        /// <summary>Takes the element out of its parent for good.</summary>
        internal virtual void Dispose() => Parent?.Children.Remove(this);

        /// <summary>A left press on the bar: the ribbon's form follows the mouse until the button is released.</summary>
        internal void StartBarDrag()
        {
            var view = HostView;
            var form = view?.FindForm();
            if (form == null || !form.TopLevel || form.WindowState != FormWindowState.Normal) return;
            Point start = Control.MousePosition, origin = form.Location;
            MouseEventHandler move = null, up = null;
            move = (s, e) => form.Location = new Point(origin.X + Control.MousePosition.X - start.X, origin.Y + Control.MousePosition.Y - start.Y);
            up = (s, e) => { view.MouseMove -= move; view.MouseUp -= up; };
            view.MouseMove += move;
            view.MouseUp += up;
        }

        /// <summary>A right press on the element.</summary>
        internal void OnContextMenuDown(MouseEventArgs e) => _contextPressed = e.Button == MouseButtons.Right;

        /// <summary>A right release: after a right press on the element, the ribbon shows its context menu there.</summary>
        internal void OnContextMenuUp(MouseEventArgs e)
        {
            if (!_contextPressed) return;
            _contextPressed = false;
            Ribbon?.ShowContextMenu(this);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right) OnContextMenuDown(e);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right) OnContextMenuUp(e);
        }

        /// <summary>Draws the element, then its key tip below its middle while key tips are shown.</summary>
        public override void Render(Graphics g, Rectangle r)
        {
            base.Render(g, r);
            if (!KeyTipDisplayed) return;
            var style = XStyleSet[XRibbonStyles.KeyTip];
            Font font = GetFont(this);
            Size sz = TextRenderer.MeasureText(g, _keyTip, font);
            // below the middle of a ribbon item; at the right end of an entry in a drop-down
            var box = GetParent<XRibbonDropDownPane>() == null
                ? new Rectangle(r.X + (r.Width - sz.Width - 4) / 2, r.Bottom - sz.Height - 2, sz.Width + 4, sz.Height)
                : new Rectangle(r.Right - sz.Width - 8, r.Y + (r.Height - sz.Height) / 2, sz.Width + 4, sz.Height);
            using (var back = new SolidBrush(style.BackColor)) g.FillRectangle(back, box);
            TextRenderer.DrawText(g, _keyTip, font, box, style.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        // ------------------------------------------------------------ accessibility
        Element IAccessibleElement.Element => this;
        AccessibleObject IAccessibleElement.AccessibleObject => _accessible ?? (_accessible = new ElementAccessibleObject(this));
        AccessibleRole IAccessibleElement.AccessibleRole => AccessibleRole.PushButton;
        string IAccessibleElement.Name => UiaName;
        string IAccessibleElement.Value { get => string.Empty; set { } }

        AccessibleStates IAccessibleElement.AccessibleStates
        {
            get
            {
                var s = AccessibleStates.None;
                if (!IsEnabled) s |= AccessibleStates.Unavailable;
                if (!IsVisible) s |= AccessibleStates.Invisible;
                if (IsHot) s |= AccessibleStates.HotTracked;
                if (IsPressed) s |= AccessibleStates.Pressed;
                return s;
            }
        }

        ArrayList IAccessibleElement.AccessibleChildren
        {
            get
            {
                var list = new ArrayList();
                RibbonUtil.ConcatChildren(list, Children);
                return list;
            }
        }

        string IAccessibleElement.DefaultAction => "Press";
        void IAccessibleElement.DoDefaultAction() => PerformClick();
        void IAccessibleElement.ClearHelper() => _accessible = null;
    }

    /// <summary>The text of an item: "&amp;x" marks its mnemonic (drawn underlined); the mnemonic clicks the item
    /// (in a menu it first becomes the menu's selection, scrolled into view, so a sub-menu opens beside it).</summary>
    internal class MnemonicText : TextElement, IMnemonicElement
    {
        readonly XRibbonElement _owner;

        internal MnemonicText(XRibbonElement owner) { _owner = owner; }

        public bool HandleMnemonic()
        {
            (_owner.HostView?.FindForm() as DropDownPopupHost)?.SelectElement(_owner);
            _owner.PerformClick();
            return true;
        }

        public override void RenderContent(Graphics g, Rectangle r)
        {
            var s = RenderStyle;
            var flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding
                | (s.HorizontalAlignment == Alignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
            TextRenderer.DrawText(g, Text, GetFont(this), r, GetForeColor(this, true), flags);
        }
    }

    /// <summary>The element of a button: its image and text in a panel (image above text when large).</summary>
    public class XRibbonButton : XRibbonElement
    {
        readonly ColumnPanel _inner = new ColumnPanel();
        bool _large;

        public XRibbonButton(IRibbonItem item) : base(item)
        {
            HitTestable = true;
            Children.Add(_inner);
        }

        /// <summary>The panel of image and text; keyboard selection makes it hot.</summary>
        internal Element InnerElement => _inner;

        /// <summary>True in a drop-down, where the button spans the drop-down's width.</summary>
        internal bool IsStretched => Parent != null && GetParent<XRibbonDropDownPane>() != null;

        /// <summary>The part that shows the highlight across the stretched width: the button itself.</summary>
        internal Element StretchElement => this;

        internal override void UpdateContent()
        {
            var item = RibbonItem as RibbonIconItem;
            var rel = item?.TextImageRelation ?? TextImageRelation.Automatic;
            _large = !IsStretched && (rel == TextImageRelation.ImageAboveText || rel == TextImageRelation.Automatic && item?.LargeImage != null && _sizing == GroupSizing.Default);
            _inner.Orientation = _large ? Orientation.Vertical : Orientation.Horizontal;
            PlaceParts(_inner, _large ? item?.LargeImage ?? item?.SmallImage : item?.SmallImage ?? item?.LargeImage);
        }

        GroupSizing _sizing = GroupSizing.Default;

        internal override void ApplyGroupSizing(GroupSizing sizing, XStyleSet styleSet)
        {
            _sizing = sizing;
            if (TextPart != null) TextPart.Visible = sizing != GroupSizing.Small && !string.IsNullOrEmpty(TextPart.Text);
            base.ApplyGroupSizing(sizing, styleSet);
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            UpdateContent();
            Style = IsStretched ? styleSet[XRibbonStyles.MenuItem] : styleSet[XRibbonStyles.Button];
            _inner.Style = IsStretched ? styleSet[XRibbonStyles.MenuItemInner] : styleSet[XRibbonStyles.ButtonInner];
            if (_large) Height = -1;
        }

        /// <summary>A click closes the drop-downs the button sits in (only the filter list, for a filter
        /// choice), then clicks the item.</summary>
        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            var popup = HostView?.FindForm() as DropDownBase;
            if (popup?.Owner is FilterComboBox) popup.ClosePopup(false);
            else DropDownBase.CloseAll();
            (RibbonItem as RibbonButton)?.PerformClick();
        }
    }

    /// <summary>The element of a toggle button: a button that stays pressed while the item is pressed.</summary>
    public class XRibbonToggleButton : XRibbonButton
    {
        public XRibbonToggleButton(IRibbonItem item) : base(item) { }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            base.ApplyStyle(styleSet);
            if (RibbonItem is RibbonToggleButton t && t.Pressed) Style = styleSet[XRibbonStyles.ButtonChecked];
        }
    }

    /// <summary>The element of a label (and of a heading in a drop-down, which scrolls into view with the
    /// item after it): its small image and text, the text kept between its minimum and maximum widths.</summary>
    internal class ScrollAnchor : XRibbonElement
    {
        internal ScrollAnchor(IRibbonItem item) : base(item) { }

        internal int MinTextWidth { get; set; }
        internal int MaxTextWidth { get; set; }

        internal override void UpdateContent() => PlaceParts(this, (RibbonItem as RibbonIconItem)?.SmallImage);

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            UpdateContent();
            Style = styleSet[XRibbonStyles.Label];
        }

        protected override void LayoutChildren(Graphics g)
        {
            if (TextPart != null)
            {
                TextPart.Width = -1;
                TextPart.Layout(g);
                int w = TextPart.Width;
                if (MinTextWidth > 0 && w < MinTextWidth) TextPart.Width = MinTextWidth;
                else if (MaxTextWidth > 0 && w > MaxTextWidth) TextPart.Width = MaxTextWidth;
            }
            base.LayoutChildren(g);
        }
    }

    /// <summary>The element of an application-menu list entry: the elements of its items in a row; a click
    /// on it (not on one of its buttons) clicks the entry.</summary>
    internal class XRibbonListItem : XRibbonElement
    {
        internal XRibbonListItem(RibbonListItem item) : base(item)
        {
            HitTestable = true;
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            Style = styleSet[XRibbonStyles.ListItem];
            foreach (Element e in Children)
                (e as XRibbonElement)?.ApplyStyle(styleSet);
        }

        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ((RibbonListItem)RibbonItem).PerformClick();
            DropDownBase.CloseAll();
        }
    }

    /// <summary>The element of a gallery item: its image above or before its text; it shows whether the item
    /// is the gallery's selected one, and a click picks it.</summary>
    internal class XRibbonGalleryItem : XRibbonElement
    {
        readonly ColumnPanel _inner = new ColumnPanel();
        GalleryItemTextImageRelation _relation;

        internal XRibbonGalleryItem(RibbonGalleryItem item) : base(item)
        {
            HitTestable = true;
            Children.Add(_inner);
        }

        internal GalleryItemTextImageRelation Relation
        {
            get => _relation;
            set { _relation = value; UpdateContent(); }
        }

        internal override void UpdateContent()
        {
            _inner.Orientation = _relation == GalleryItemTextImageRelation.ImageAboveText ? Orientation.Vertical : Orientation.Horizontal;
            var item = (RibbonIconItem)RibbonItem;
            PlaceParts(_inner, item.LargeImage ?? item.SmallImage);
        }

        internal override void ApplyStyle(XStyleSet styleSet)
        {
            UpdateContent();
            Style = ((RibbonGalleryItem)RibbonItem).Selected ? styleSet[XRibbonStyles.GalleryItemSelected] : styleSet[XRibbonStyles.GalleryItem];
        }

        public override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ((RibbonGalleryItem)RibbonItem).PerformClick();
            DropDownBase.CloseAll();
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right) ((RibbonGalleryItem)RibbonItem).RaiseShowContextMenu(e);
        }
    }

    /// <summary>The element of a group: its items (large ones full height, small ones stacked in columns)
    /// above its caption, with the dialog launcher button beside the caption when the group has one.</summary>
    public class XRibbonGroup : XRibbonElement
    {
        readonly ColumnPanel _body = new ColumnPanel();
        readonly RowPanel _labelRow = new RowPanel();
        GroupSizing _sizing = GroupSizing.Default;

        internal XRibbonGroup(RibbonGroup group) : base(group)
        {
            ItemsPanel = new FlowPanel { Orientation = Orientation.Vertical };
            LabelElement = new TextElement();
            LauncherButtonElement = new ButtonElement("\u2198") { Visible = false };
            LauncherButtonElement.Click += (s, e) => group.OnDialogLauncherClick(EventArgs.Empty);
            _labelRow.Children.Add(LabelElement);
            _labelRow.Children.Add(LauncherButtonElement);
            _body.Children.Add(ItemsPanel);
            _body.Children.Add(_labelRow);
            Children.Add(_body);
        }

        public new RibbonGroup RibbonItem => (RibbonGroup)base.RibbonItem;

        internal FlowPanel ItemsPanel { get; }
        internal TextElement LabelElement { get; }
        internal ButtonElement LauncherButtonElement { get; }

        public override string Text
        {
            get => LabelElement.Text;
            set => LabelElement.Text = value;
        }

        internal GroupSizing Sizing => _sizing;

        /// <summary>Lays the group out at a size: its items take the sizing.</summary>
        internal void UpdateSizing(GroupSizing sizing)
        {
            _sizing = sizing;
            SetDirty();
        }

        /// <summary>Applies the style set to the group and, at its sizing, to its items.</summary>
        internal void ApplyGroupStyles(XStyleSet styleSet)
        {
            Style = styleSet[XRibbonStyles.Group];
            LabelElement.Style = styleSet[XRibbonStyles.GroupLabel];
            LauncherButtonElement.Style = styleSet[XRibbonStyles.Button];
            LauncherButtonElement.Visible = RibbonItem.HasLauncherButton;
            _body.Style = styleSet[XRibbonStyles.GroupBody];
            var set = styleSet.LegacyStyle.ConstSet;
            int dpi = GetDeviceDPI();
            ItemsPanel.Height = (set[StyleConst.ContentAreaHeight] - 22) * dpi / 96;
            foreach (Element e in ItemsPanel.Children)
                (e as XRibbonElement)?.ApplyGroupSizing(_sizing, styleSet);
        }
    }

    /// <summary>Helpers of the ribbon's elements.</summary>
    internal static class RibbonUtil
    {
        /// <summary>Adds the accessible elements among the children to the list (looking into children that are not accessible themselves).</summary>
        internal static void ConcatChildren(ArrayList list, ElementList children)
        {
            if (children == null) return;
            foreach (Element e in children)
            {
                if (e == null || !e.Visible) continue;
                if (e is IAccessibleElement) list.Add(e);
                else if (e.HasChildren) ConcatChildren(list, e.Children);
            }
        }

        /// <summary>True when the mouse is over the element.</summary>
        internal static bool IsMouseInside(Element element)
        {
            var view = element?.HostView;
            if (view == null || !view.IsHandleCreated) return false;
            return view.GetBounds(element).Contains(view.PointToClient(Control.MousePosition));
        }
    }
}
