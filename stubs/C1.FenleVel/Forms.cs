// Stand-in for the print-document engine's form controls (C1.FenleVel): the themed base control
// of the input controls a document shows (an edit box child, value get/set), the renderer that
// draws them in the document's forms style, and their interfaces. Compiled into C1.PrintDocument.8.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;

namespace C1.FenleVel
{
    [Flags]
    public enum ControlVisualState
    {
        Normal = 0,
        Focused = 1,
        Disabled = 2,
        Hot = 4,
        Pressed = 8,
        Default = 16,
        Checked = 32,
        Unchecked = 64,
    }

    /// <summary>A control drawn in a document's forms style.</summary>
    public interface IScalableControl
    {
        FormsStyleEnum FormsStyle { get; set; }
    }

    /// <summary>A control with a value.</summary>
    public interface IValueProvider
    {
        object Value { get; set; }
        event EventHandler ValueChanged;
    }

    /// <summary>Draws the document's form controls, scaled by the preview zoom.</summary>
    public class ThemeRenderer
    {
        static readonly ThemeRenderer _acrobat = new ThemeRenderer();

        public static ThemeRenderer Get(FormsStyleEnum style)
        {
            return _acrobat;
        }

        static int Scale(double v, double zoom)
        {
            return Math.Max(1, Utils.Round(v * zoom));
        }

        Color Border(ControlVisualState state)
        {
            if ((state & ControlVisualState.Disabled) != 0) return SystemColors.GrayText;
            if ((state & (ControlVisualState.Focused | ControlVisualState.Hot)) != 0) return SystemColors.Highlight;
            return SystemColors.ControlDark;
        }

        /// <summary>The area inside the border.</summary>
        public Rectangle GetClientArea(Rectangle rect, double zoom)
        {
            int b = Scale(1, zoom);
            return Rectangle.Inflate(rect, -b, -b);
        }

        public void DrawComboBox(IntPtr hwnd, Graphics g, Rectangle rect, ControlVisualState state, Color back, Color fore,
            string text, Font font, Rectangle editRect, bool listOnly, double zoom, bool border)
        {
            using (Brush b = new SolidBrush(back.IsEmpty ? SystemColors.Window : back))
                g.FillRectangle(b, rect);
            if (listOnly)
                TextRenderer.DrawText(g, text, font, editRect, fore.IsEmpty ? SystemColors.WindowText : fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (border)
                using (Pen p = new Pen(Border(state), Scale(1, zoom)))
                    g.DrawRectangle(p, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        public void DrawArrow(IntPtr hwnd, Graphics g, Rectangle rect, ControlVisualState state, double zoom)
        {
            Color back = (state & ControlVisualState.Pressed) != 0 ? SystemColors.ControlDark
                : (state & ControlVisualState.Hot) != 0 ? SystemColors.ControlLight : SystemColors.Control;
            using (Brush b = new SolidBrush(back))
                g.FillRectangle(b, rect);
            int w = Scale(4, zoom);
            Point c = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            Point[] tri = { new Point(c.X - w, c.Y - w / 2), new Point(c.X + w, c.Y - w / 2), new Point(c.X, c.Y + w / 2) };
            using (Brush b = new SolidBrush((state & ControlVisualState.Disabled) != 0 ? SystemColors.GrayText : SystemColors.ControlText))
                g.FillPolygon(b, tri);
        }

        public void DrawCheckRadioButton(IntPtr hwnd, Graphics g, Rectangle rect, ControlVisualState state, Color back, Color fore,
            string text, Font font, Color parentBack, ContentAlignment textAlign, ContentAlignment checkAlign, double zoom)
        {
            Color fill = !back.IsEmpty ? back : parentBack;
            using (Brush b = new SolidBrush(fill))
                g.FillRectangle(b, rect);
            int size = Scale(12, zoom);
            bool right = checkAlign == ContentAlignment.MiddleRight || checkAlign == ContentAlignment.TopRight || checkAlign == ContentAlignment.BottomRight;
            Rectangle circle = new Rectangle(right ? rect.Right - size - 1 : rect.X + 1, rect.Y + (rect.Height - size) / 2, size, size);
            using (Brush b = new SolidBrush(SystemColors.Window))
                g.FillEllipse(b, circle);
            using (Pen p = new Pen(Border(state)))
                g.DrawEllipse(p, circle);
            if ((state & ControlVisualState.Checked) != 0)
                using (Brush b = new SolidBrush(SystemColors.ControlText))
                    g.FillEllipse(b, Rectangle.Inflate(circle, -size / 4, -size / 4));
            Rectangle textRect = right ? Rectangle.FromLTRB(rect.X, rect.Y, circle.X - 2, rect.Bottom)
                : Rectangle.FromLTRB(circle.Right + 3, rect.Y, rect.Right, rect.Bottom);
            TextRenderer.DrawText(g, text, font, textRect, fore.IsEmpty ? SystemColors.ControlText : fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}

/// <summary>The edit box inside a themed control, laid out at the preview zoom.</summary>
[ToolboxItem(false)]
internal class ThemedEditBox : TextBox
{
    public ThemedEditBox()
    {
        BorderStyle = BorderStyle.None;
    }

    public void UpdateLayout(Rectangle bounds, double zoom)
    {
        Font = new Font(Font.FontFamily, (float)(Control.DefaultFont.SizeInPoints * zoom), Font.Style);
        Bounds = new Rectangle(bounds.X + 1, bounds.Y + Math.Max(0, (bounds.Height - PreferredHeight) / 2),
            Math.Max(1, bounds.Width - 2), Math.Min(bounds.Height, PreferredHeight));
    }
}

/// <summary>
/// A form control of a document drawn in its forms style at the preview zoom: it creates its
/// children (an edit box at least) and carries a value shown as text.
/// </summary>
[ToolboxItem(false)]
internal class ThemedControlBase : ScalableControl, IValueProvider
{
    private ThemedEditBox _editor;
    private EventHandler _valueChanged;

    public ThemedControlBase()
    {
        ShowBorder = true;
        SuspendScaling();
        try
        {
            CreateChildControls();
        }
        finally
        {
            ResumeScaling();
        }
    }

    /// <summary>Creates the edit box; controls with more children add theirs.</summary>
    protected virtual void CreateChildControls()
    {
        _editor = new ThemedEditBox();
        _editor.TextChanged += (s, e) => OnValueChanged();
        HookChildEvents(_editor);
        Controls.Add(_editor);
    }

    protected ThemedEditBox Editor
    {
        get { return _editor; }
    }

    public bool ShowBorder { get; set; }

    public bool IsReadOnly
    {
        get { return _editor != null && _editor.ReadOnly; }
        set { if (_editor != null) _editor.ReadOnly = value; }
    }

    protected virtual string GetValue()
    {
        return _editor == null ? null : _editor.Text;
    }

    protected virtual void SetValue(object value)
    {
        if (_editor != null)
            _editor.Text = value == null ? string.Empty : value.ToString();
    }

    protected virtual void OnValueChanged()
    {
        if (_valueChanged != null)
            _valueChanged(this, EventArgs.Empty);
    }

    protected override void OnLayoutChanged()
    {
        if (_editor != null)
            _editor.UpdateLayout(ShowBorder ? Renderer.GetClientArea(ClientRectangle, ScaleFactor) : ClientRectangle, ScaleFactor);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (ShowBorder)
            using (Pen p = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        base.OnPaint(e);
    }

    object IValueProvider.Value
    {
        get { return GetValue(); }
        set { SetValue(value); }
    }

    event EventHandler IValueProvider.ValueChanged
    {
        add { _valueChanged += value; }
        remove { _valueChanged -= value; }
    }
}
