/*
 * Draws and tracks a check box inside a DataFilterPanel using the framework's element model.
 * ApplyStyle stores the DataFilterTheme and feeds it into the element's styles. UpdateStyle
 * re-reads that theme whenever the style named "CheckBox" is refreshed, adding a focus border when
 * the theme asks for one. The glyph image is picked from the check state and mouse state, then
 * drawn by the parent panel's GetImage, so the element must sit under a DataFilterPanel that has a
 * theme. A private pressed flag is set and cleared by the mouse and focus handlers, and a change
 * of checked state raises Toggled.
 */
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using C1.Win.Themes;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DataFilter = C1.Win.DataFilter;

#nullable enable
#region ** CheckButtonElement

internal class GlyphCheckElement : C1.Framework.CheckButtonElement
{
    /// <summary>
    /// Text part of the element; it is created once in the constructor and its FontPadding is set
    /// again on each ApplyStyle.
    /// </summary>
    private C1.Framework.TextElement _contentElement;
    /// <summary>
    /// Set by ApplyStyle. While it is null, UpdateStyle falls back to the base behaviour.
    /// </summary>
    private DataFilterTheme? _currentTheme;
    /// <summary>
    /// Created on the first ApplyStyle and reused afterwards; it holds the 2-pixel focus border.
    /// </summary>
    private C1.Framework.Style? _focusedStyle;
    private readonly bool _centerToLine;

    public GlyphCheckElement()
        : base()
    {
        this.HitTestable = true;
        this.CheckBoxIndex = 0;
        this.Style = new C1.Framework.Style(this);
        // UpdateStyle matches on this name to apply the theme's check box look.
        this.Style.Name = "CheckBox";

        // Children[0] is the glyph box, which gets its own style so the glyph colours can differ
        // from the outer box.
        this.Children[0].Style = new C1.Framework.Style();

        this._contentElement = this.GetTextElement(true);
        this._contentElement.Style = new C1.Framework.Style()
        {
            FontPadding = true
        };
    }

    /// <summary>
    /// Raised after every checked-state change; the null-conditional call allows the event to have
    /// no subscribers.
    /// </summary>
    public event EventHandler Toggled = null!;

    protected override void OnCheckedChanged()
    {
        base.OnCheckedChanged();
        this.Toggled?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Expects a DataFilterTheme. Any other type leaves the local null, and the null-forgiving
    /// access on the next lines then throws.
    /// </summary>
    public virtual void ApplyStyle(BaseStyle themeBase)
    {
        var theme = themeBase as DataFilterTheme;
        this._currentTheme = theme;
        this._focusedStyle ??= new C1.Framework.Style();
        this._focusedStyle.Border = 2;
        this._focusedStyle.BorderColor = this._currentTheme!.FocusBorderColor;
        // When the theme draws its own focus border, the framework's dotted focus rectangle is
        // turned off, so only one focus cue shows.
        this.ShowFocusRectangle = !this._currentTheme.ShowFocusBorder;

        theme!.CheckBox.ApplyToStyle(this.Style);
        theme.CheckBox.Glyph.ApplyToStyle(this.Children[0].Style);
        this.Style.VerticalAlignment = C1.Framework.Alignment.Center;
        this._contentElement.Style.FontPadding = true;
        // Marks the element dirty so the new styles are laid out and painted.
        this.SetDirty(true);
    }

    protected override bool UpdateStyle(C1.Framework.DynamicStyle baseStyle, C1.Framework.Element element)
    {
        // Only the "CheckBox" style is taken over, and only once a theme has been applied; every
        // other style goes to the base class.
        if (baseStyle.Name == "CheckBox" && this._currentTheme != null)
        {
            var style = this._currentTheme!.CheckBox.GetStyle();
            baseStyle.BackBrushProvider = style.BackBrushProvider;
            baseStyle.Border = style.Border;
            baseStyle.BorderBrush = style.BorderBrush;
            baseStyle.ForeColor = style.ForeColor;

            // The focus border replaces the theme's border only while the element or one of its
            // children has focus.
            if (this._currentTheme.ShowFocusBorder)
            {
                if (this.Focused || this.ContainsFocus)
                {
                    baseStyle.BorderBrush = this._focusedStyle!.BorderBrush;
                    baseStyle.Border = this._focusedStyle!.Border;
                }
            }
            // Returning true tells the framework this style has been handled.
            return true;
        }

        return base.UpdateStyle(baseStyle, element);
    }

    /// <summary>
    /// Reads the glyph styles and size from the nearest DataFilterPanel ancestor's theme. It is
    /// virtual so a subclass can supply other styles.
    /// </summary>
    protected virtual void GetItemStyles([NotNull] out BaseItemStyle checkedStyle, [NotNull] out BaseItemStyle indeterminateStyle, [NotNull] out BaseItemStyle uncheckedStyle, out GlyphSize glyphSize)
    {
        var se = (DataFilterPanel)this.GetParentOfType(typeof(DataFilterPanel));
        var theme = se.Theme!;
        checkedStyle = theme.CheckBox.Glyph.Checked;
        indeterminateStyle = theme.CheckBox.Glyph.Indeterminate;
        uncheckedStyle = theme.CheckBox.Glyph.Unchecked;
        glyphSize = theme.CheckBox.Glyph.GlyphSize;
    }

    protected void GetGlyphAndColors(out DataFilter.Glyphs glyph, out Color backColor, out Color borderColor, out Color foreColor)
    {
        C1.Framework.Style style;
        // Chooses by check state first and by mouse state second: pressed, then hot, then normal.
        // The checked branch tests the element's own pressed flag, while the other branches use
        // base.IsPressed. Indeterminate has no alternate glyph set. Example: Unchecked, hovered,
        // not pressed, GlyphSize.Small and no alternates gives uncheckedState.Hot and
        // EmptySquareLargeHover.
        this.GetItemStyles(checkedStyle: out var checkedState, indeterminateStyle: out var indeterminateState, uncheckedStyle: out var uncheckedState, glyphSize: out var size);
        switch (this.CheckState)
        {
            case CheckState.Checked:
                if (this._fauxPressed)
                {
                    style = checkedState.Pressed.GetStyle();
                    glyph = (size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkLargePressed : DataFilter.Glyphs.CheckMarkLargePressed) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkSmallPressed : DataFilter.Glyphs.CheckMarkSmallPressed);
                }
                else if (base.IsHot)
                {
                    style = checkedState.Hot.GetStyle();
                    glyph = (size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkLargeHover : DataFilter.Glyphs.CheckMarkLargeHover) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkSmallHover : DataFilter.Glyphs.CheckMarkSmallHover);
                }
                else
                {
                    style = checkedState.GetStyle();
                    glyph = ((size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkLargeNormal : DataFilter.Glyphs.CheckMarkLargeNormal) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.BlackRoundedCheckMarkSmallNormal : DataFilter.Glyphs.CheckMarkSmallNormal));
                }
                break;
            case CheckState.Indeterminate:
                if (base.IsPressed)
                {
                    style = indeterminateState.Pressed.GetStyle();
                    glyph = ((size == DataFilter.GlyphSize.Small) ? DataFilter.Glyphs.PartialSquareLargePressed : DataFilter.Glyphs.PartialSquareSmallPressed);
                }
                else if (base.IsHot)
                {
                    style = indeterminateState.Hot.GetStyle();
                    glyph = ((size == DataFilter.GlyphSize.Small) ? DataFilter.Glyphs.PartialSquareLargeHover : DataFilter.Glyphs.PartialSquareSmallHover);
                }
                else
                {
                    style = indeterminateState.GetStyle();
                    glyph = ((size == DataFilter.GlyphSize.Small) ? DataFilter.Glyphs.PartialSquareLargeNormal : DataFilter.Glyphs.PartialSquareSmallNormal);
                }
                break;
            // Default covers CheckState.Unchecked.
            default:
                if (base.IsPressed)
                {
                    style = uncheckedState.Pressed.GetStyle();
                    glyph = (size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareLargePressed : DataFilter.Glyphs.EmptySquareLargePressed) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareSmallPressed : DataFilter.Glyphs.EmptySquareSmallPressed);
                }
                else if (base.IsHot)
                {
                    style = uncheckedState.Hot.GetStyle();
                    glyph = (size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareLargeHover : DataFilter.Glyphs.EmptySquareLargeHover) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareSmallHover : DataFilter.Glyphs.EmptySquareSmallHover);
                }
                else
                {
                    style = uncheckedState.GetStyle();
                    glyph = (size == DataFilter.GlyphSize.Small) ? ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareLargeNormal : DataFilter.Glyphs.EmptySquareLargeNormal) : ((this.UseAlternateGlyphs) ? DataFilter.Glyphs.EmptyRoundSquareSmallNormal : DataFilter.Glyphs.EmptySquareSmallNormal);
                }
                break;
            
        }

        backColor = style.BackColor;
        borderColor = style.BorderColor;
        foreColor = style.ForeColor;
    }

    /// <summary>
    /// Renders the chosen glyph in the chosen colours through the parent panel, always passing
    /// GlyphSize.Small as the size argument.
    /// </summary>
    protected override System.Drawing.Image GetCheckboxImage()
    {
        DataFilter.Glyphs glyph;
        Color backColor;
        Color borderColor;
        Color foreColor;
        this.GetGlyphAndColors(out glyph, out backColor, out borderColor, out foreColor);
        var panel = this.GetParentOfType(typeof(DataFilterPanel)) as DataFilterPanel;

        return panel!.GetImage(glyph, backColor, borderColor, foreColor, DataFilter.GlyphSize.Small)!;
    }
    /// <summary>
    /// True while the left button pressed on this element is still held over it. It is set on
    /// mouse-down or on re-entering the element with the button held, and cleared on mouse-up, lost
    /// capture, lost focus and leaving hover.
    /// </summary>
    private bool _fauxPressed;

    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);

        // The host must be an XView, or the cast throws. Scrolling makes a check box that gains
        // keyboard focus visible.
        var host = (C1.Framework.XView)this.HostControl;
        host.ScrollIntoView(this);
    }

    public override void OnMouseLostCapture(MouseEventArgs e)
    {
        base.OnMouseLostCapture(e);
        this._fauxPressed = false;
    }

    public override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        this._fauxPressed = false;
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (e.Button == MouseButtons.Left)
        {
            this._fauxPressed = false;
            // Repaints at once so the pressed glyph is dropped as soon as the button is released.
            this.Invalidate();
        }
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button == MouseButtons.Left)
        {
            this._fauxPressed = true;
        }
    }

    public override void OnMouseLeaveHover(EventArgs e)
    {
        base.OnMouseLeaveHover(e);
        this._fauxPressed = false;
    }

    public override void OnMouseEnterHover(EventArgs e)
    {
        base.OnMouseEnterHover(e);
        // Restores the pressed look when the pointer comes back over the element while the left
        // button is still down.
        if (base.IsHot && (Control.MouseButtons & MouseButtons.Left) != 0)
        {
            this._fauxPressed = true;
        }
    }

    /// <summary>
    /// Selects the rounded glyph set for the checked and unchecked states. It is virtual so a
    /// subclass can switch the set.
    /// </summary>
    public virtual bool UseAlternateGlyphs => this._centerToLine;
}
#endregion
