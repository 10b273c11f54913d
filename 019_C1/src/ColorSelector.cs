/*
 * Drop-down body for picking no color, a palette color or a custom color, with one child editor
 * held as current. Children report through OnChildValueChanged: a change in the current child is
 * forwarded as this control's ValueChanged, while a change in any other child goes through the
 * Value setter. That setter empties the old child, routes the color to the child that can hold it
 * and raises a single ValueChanged.
 */
using System;
using System.Collections.Generic;
using C1.Framework;
using System.Drawing;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using C1.Win.RulesManager.Localization;

internal class ColorSelector : StyledColumnPanel, IValueEditor<Color>, IStyledControl
{
    #region Members
    private bool updating;
    private NoColorButton noColorButton;
    private ColorPalettePicker palette;
    private LabelElement otherLabel;
    private ColorPalettePicker customColors;
    private IValueEditor<Color> current;

    /// <summary>
    /// Raised once per effective value change, whether the value was set in code or picked in a
    /// child.
    /// </summary>
    public event EventHandler ValueChanged;
    #endregion

    #region Constructor
    public ColorSelector()
    {
        this.Style = new Style();
        this.current = this.noColorButton = new NoColorButton();
        this.palette = new ColorPalettePicker();
        this.customColors = new ColorPalettePicker((IEnumerable<Color>)null, true);
        this.otherLabel = new LabelElement(Strings.Other);

        this.noColorButton.ValueChanged += new EventHandler(this.OnChildValueChanged);
        this.palette.ValueChanged += new EventHandler(this.OnChildValueChanged);
        this.customColors.ValueChanged += new EventHandler(this.OnChildValueChanged);

        this.Children.Add(this.noColorButton);
        this.Children.Add(this.palette);
        this.Children.Add(this.otherLabel);
        this.Children.Add(this.customColors);
    }
    #endregion

    #region Public
    public Color Value
    {
        get
        {
            return this.current?.Value ?? Color.Empty;
        }
        set
        {
            // Colors compare by ARGB value, so Color.Red and Color.FromArgb(255, 255, 0, 0) count
            // as the same and nothing is raised.
            if (this.current == null || this.current.Value.ToArgb() != value.ToArgb())
            {
                // The updating flag makes OnChildValueChanged ignore the events raised while
                // children are cleared and set below, so only one ValueChanged is raised.
                this.updating = true;
                if (this.current != null)
                {
                    // Emptying the previous child clears its selection before another child takes
                    // over.
                    this.current.Value = Color.Empty;
                }

                // Transparent also counts as no color; otherwise the palette takes the color when
                // it already contains it, and the custom list takes the rest.
                if (value.IsEmpty || value == Color.Transparent)
                {
                    this.noColorButton.IsPressed = true;
                    this.current = this.noColorButton;
                }
                else if (this.palette.Contains(value))
                {
                    this.current = this.palette;
                    this.palette.Value = value;
                }
                else
                {
                    this.current = this.customColors;
                    this.customColors.Value = value;
                }

                this.updating = false;
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    public bool Contains(Color color)
    {
        return this.customColors.Contains(color) || this.palette.Contains(color);
    }

    public override void ApplyStyles(RulesManagerStyles s)
    {
        base.ApplyStyles(s);
        this.Style.Corners = s.DropDowns.Corners;
        this.Style.Border = DrawingHelpers.DpiScaling.ScaleInt(1);
        // The Other label gets only a top border, drawn as a separator line with the theme's
        // DPI-scaled line width and line color.
        this.otherLabel.Style.Border = new Thickness(0, DrawingHelpers.DpiScaling.ScaleInt(s.DropDowns.Form.Line), 0, 0);
        this.otherLabel.Style.BorderColor = s.DropDowns.Form.LineColor;
        this.SetDirty();
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s?.DropDowns.Form;
    }
    #endregion

    private void OnChildValueChanged(object sender, EventArgs e)
    {
        if (!this.updating)
        {
            // A change inside the child that is already current is a change of this control's
            // value, so it is passed straight on.
            if (this.current == sender)
            {
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
                return;
            }

            // Another child was used: the setter routes its color by where it belongs and empties
            // the previously current child.
            this.Value = ((IValueEditor<Color>)sender).Value;
        }
    }

    #region IDisposable
    public void Release()
    {
        // Release is the disposal entry point here; it unhooks the child handlers and disposes
        // both pickers.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.noColorButton != null)
            {
                this.noColorButton.ValueChanged -= new EventHandler(this.OnChildValueChanged);
            }

            if (this.palette != null)
            {
                this.palette.ValueChanged -= new EventHandler(this.OnChildValueChanged);
                this.palette.Dispose();
            }

            if (this.customColors != null)
            {
                this.customColors.ValueChanged -= new EventHandler(this.OnChildValueChanged);
                this.customColors.Dispose();
            }
        }
    }
    #endregion

    Style IStyledControl.Style
    {
        get
        {
            return base.Style;
        }
    }

    bool IStyledControl.Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
        }
    }
}
