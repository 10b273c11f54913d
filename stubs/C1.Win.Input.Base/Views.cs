// Stand-in for the input library's editor views and text elements (C1.Win.Input.Base.Views, .Editors,
// .Controls): a drop-down editor view holds one text element (made by the derived view) and the
// buttons settings; the text element makes and styles the TextBox that C1DropDownControlBase hosts
// and lays out. Written from the parts' callers.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Base.Controls;

namespace C1.Win.Input.Base.Views
{
    public interface IDropDownControlViewBase { }

    public interface IDropDownEditorViewBase { }

    public interface IInputEditorViewBase { }

    /// <summary>A view whose text is edited in a TextBox.</summary>
    public interface ITextBoxBaseView
    {
        TextBox GetTextBox();
        HorizontalAlignment HorizontalAlignment { get; set; }
        bool ReadOnly { get; set; }
        System.Windows.Forms.VisualStyles.VerticalAlignment VerticalAlignment { get; set; }
    }

    /// <summary>The text element of an editor view.</summary>
    public interface IInputEditorElement
    {
        Style Style { get; set; }
    }

    /// <summary>The view of a text editor with a drop-down: its text element and buttons.</summary>
    public abstract class DropDownEditorViewBase : IDropDownEditorViewBase, IDropDownControlViewBase, IInputEditorViewBase, ITextBoxBaseView, IAccessibleElementsHolder
    {
        IInputEditorElement _element;
        System.Windows.Forms.VisualStyles.VerticalAlignment _verticalAlignment;

        protected DropDownEditorViewBase(ButtonsSettings buttonsSettings)
        {
            ButtonsSettings = buttonsSettings;
        }

        public ButtonsSettings ButtonsSettings { get; }

        /// <summary>The text element, made by the derived view on first use.</summary>
        internal IInputEditorElement EditorElement => _element ?? (_element = GetEditorElement());

        internal event System.EventHandler LayoutChanged;

        protected abstract IInputEditorElement GetEditorElement();

        public TextBox GetTextBox() => (EditorElement as IInputTextBoxElement)?.TextBox;

        public HorizontalAlignment HorizontalAlignment
        {
            get => GetTextBox().TextAlign;
            set => GetTextBox().TextAlign = value;
        }

        public bool ReadOnly
        {
            get => GetTextBox().ReadOnly;
            set => GetTextBox().ReadOnly = value;
        }

        /// <summary>Where the text box sits in a taller editor.</summary>
        public System.Windows.Forms.VisualStyles.VerticalAlignment VerticalAlignment
        {
            get => _verticalAlignment;
            set
            {
                _verticalAlignment = value;
                LayoutChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public List<IAccessibleElement> GetAccessibleElements() => new List<IAccessibleElement>();
    }
}

namespace C1.Win.Input.Base.Editors
{
    /// <summary>The editor's TextBox: no border of its own; shows PlaceHolder while empty.</summary>
    public class TextEditorBase : TextBox
    {
        const int WM_PAINT = 0x000F;
        string _placeHolder = string.Empty;

        public TextEditorBase()
        {
            BorderStyle = BorderStyle.None;
        }

        public string PlaceHolder
        {
            get => _placeHolder;
            set { _placeHolder = value ?? string.Empty; Invalidate(); }
        }

        public Color PlaceHolderColor { get; set; } = SystemColors.GrayText;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && TextLength == 0 && _placeHolder.Length > 0 && IsHandleCreated)
            {
                using (Graphics g = CreateGraphics())
                    TextRenderer.DrawText(g, _placeHolder, Font, ClientRectangle, PlaceHolderColor, BackColor, TextFormatFlags.NoPadding);
            }
        }
    }
}

namespace C1.Win.Input.Base.Controls
{
    public interface IInputTextBoxElement
    {
        TextBox TextBox { get; }
    }

    /// <summary>An element C1DropDownControlBase renders into its text area.</summary>
    internal interface IRenderedElement
    {
        void Render(Graphics g, Rectangle bounds);
    }

    /// <summary>A text element hosting a TextBox: Render places the box; ApplyStyle gives it the style's colours and font.</summary>
    public abstract class InputTextBoxElementBase<TOwner> : IRenderedElement
    {
        Style _style;

        protected InputTextBoxElementBase(TOwner owner)
        {
            Owner = owner;
            Control = CreateTextBoxControl();
        }

        public TOwner Owner { get; }

        public Control Control { get; }

        public TextBox TextBox => Control as TextBox;

        public Color PlaceHolderColor => SystemColors.GrayText;

        public Style Style
        {
            get => _style;
            set
            {
                _style = value;
                ApplyStyle();
            }
        }

        protected virtual TextBox CreateTextBoxControl() => new Editors.TextEditorBase();

        public virtual void Render(Graphics g, Rectangle bounds)
        {
            if (Control.Bounds != bounds)
                Control.Bounds = bounds;
        }

        public virtual void ApplyStyle()
        {
            if (_style == null)
                return;
            if (!_style.BackColor.IsEmpty)
                Control.BackColor = _style.BackColor;
            if (!_style.ForeColor.IsEmpty)
                Control.ForeColor = _style.ForeColor;
            if (_style.Font != null)
                Control.Font = _style.Font;
        }
    }
}
