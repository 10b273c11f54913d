/*
 * Color editor with a preview block spanning four grid rows beside R, G, B and hex text boxes,
 * plus OK and Cancel buttons. Finishing an edit in a box parses it into Value, and the Value
 * setter repaints the preview and rewrites all four boxes under the loading flag, so the parse
 * handlers those writes trigger return early. Listeners hear of the color only when OK raises
 * ValueChanged; Cancel closes the drop-down that hosts the editor.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using System.Drawing;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class RgbColorEditor : StyledColumnPanel, IValueEditor<Color>, IStyledControl, IDisposable
{
    #region Members
    private Element _colorElemest;
    private ConfirmButtons _ok;

    private ValidatingTextBox _r, _g, _b, _hex;
    private TitleElement _rButton, _gButton, _bButton, _hexButton;
    private GridPanel _grid;

    /// <summary>
    /// Set while Value writes the text boxes; UpdateColor and _hex_ValueChanged do nothing while it
    /// is set.
    /// </summary>
    private bool loading;
    #endregion

    #region Constructor
    public RgbColorEditor()
    {
        this.Style = new Style();
        this._colorElemest = new Element()
        {
            Style = new Style(),
            Width = DrawingHelpers.DpiScaling.ScaleInt(60)
        };

        this._r = new ValidatingTextBox();
        // Three characters fit any 0–255 channel and six fit RRGGBB; the digits-only key filter is
        // attached to the R, G and B boxes only, not to hex.
        this._r.TextBox.MaxLength = 3;
        this._g = new ValidatingTextBox();
        this._g.TextBox.MaxLength = 3;
        this._b = new ValidatingTextBox();
        this._b.TextBox.MaxLength = 3;
        this._hex = new ValidatingTextBox();
        this._hex.TextBox.MaxLength = 6;
        this._rButton = new TitleElement("R:", 1);
        this._gButton = new TitleElement("G:", 1);
        this._bButton = new TitleElement("B:", 1);
        this._hexButton = new TitleElement("Hex:", 1);

        this._ok = new ConfirmButtons();
        this._ok.OkClicked += new EventHandler(_ok_OKButtonClick);
        this._ok.CancelButtonClick += new EventHandler(_ok_CancelButtonClick);
        this._r.EndEdit += new EventHandler(OnValueChanged);
        this._r.TextBox.KeyPress += new KeyPressEventHandler(Digits_KeyPress);
        this._b.EndEdit += new EventHandler(OnValueChanged);
        this._b.TextBox.KeyPress += new KeyPressEventHandler(Digits_KeyPress);
        this._g.EndEdit += new EventHandler(OnValueChanged);
        this._g.TextBox.KeyPress += new KeyPressEventHandler(Digits_KeyPress);
        this._hex.EndEdit += new EventHandler(_hex_ValueChanged);

        _grid = new GridPanel();
        // Column 0 holds the preview, spanning the four label/box rows that sit in columns 1 and
        // 2.
        _grid[0, 0].RowSpan = 4;
        _grid[0, 0].Element = this._colorElemest;
        _grid[0, 1].Element = this._rButton;
        _grid[0, 2].Element = this._r;
        _grid[1, 1].Element = this._gButton;
        _grid[1, 2].Element = this._g;
        _grid[2, 1].Element = this._bButton;
        _grid[2, 2].Element = this._b;
        _grid[3, 1].Element = this._hexButton;
        _grid[3, 2].Element = this._hex;

        this.Children.Add(_grid);
        this.Children.Add(_ok);
    }
    #endregion

    private void UpdateColor()
    {
        int r, g, b;
        // All three boxes must parse; if any is blank or not a number the value stays as it was.
        if(!this.loading 
            && int.TryParse(this._r.Text, out r) 
            && int.TryParse(this._g.Text, out g) 
            && int.TryParse(this._b.Text, out b))
        {
            // Out-of-range channels are clamped, e.g. "999" becomes 255, and alpha on this path is
            // 255.
            r = Math.Min(255, Math.Max(0, r));
            g = Math.Min(255, Math.Max(0, g));
            b = Math.Min(255, Math.Max(0, b));

            this.Value = Color.FromArgb(255, r, g, b);
        }
    }

    /// <summary>
    /// Blocks every non-digit key except Backspace.
    /// </summary>
    private void Digits_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
        {
            e.Handled = true;
        }
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
        this.UpdateColor();
    }

    private void _hex_ValueChanged(object sender, EventArgs e)
    {
        if (this.loading)
        {
            return;
        }
        int x;
        // Hex is parsed as invariant hexadecimal with no "#" prefix allowed; text that fails to
        // parse leaves Value unchanged.
        if (int.TryParse(this._hex.Text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out x))
        {
            this.Value = Color.FromArgb(x);
        }
    }

    private void _ok_OKButtonClick(object sender, EventArgs e)
    {
        // OK is the only handler here that notifies listeners; typing alone changes just the
        // preview and the boxes.
        if (this.ValueChanged != null)
        {
            this.ValueChanged(this, EventArgs.Empty);
        }
    }

    private void _ok_CancelButtonClick(object sender, EventArgs e)
    {
        // Cancel raises nothing; it closes the ElementDropDown only when the host control's parent
        // is one.
        if (this.HostControl != null)
        {
            (this.HostControl.Parent as ElementDropDown)?.Close();
        }
    }

    #region Public
    public event EventHandler ValueChanged;

    public Color Value
    {
        get
        {
            return this._colorElemest.Style.BackColor;
        }
        set
        {
            // Color == also compares named-color state, so Color.Red and an equal FromArgb color
            // count as different here and both get through this check.
            if (this._colorElemest.Style.BackColor != value)
            {
                this._colorElemest.Style.BackColor = value;
                this._colorElemest.SetDirty();

                this.loading = true;
                this._r.Text = value.R.ToString();
                this._g.Text = value.G.ToString();
                this._b.Text = value.B.ToString();
                // Hex drops alpha and is not zero-padded: RGB (255, 128, 0) gives "FF8000", while
                // pure blue gives "FF".
                this._hex.Text = (value.ToArgb() & 0xffffff).ToString("X");
                this.loading = false;
                // Parses the fresh box text back through the clamped R, G, B path; the nested set
                // this may start ends once the stored color equals the opaque FromArgb form of
                // what the boxes show.
                this.UpdateColor();
            }
        }
    }

    public override void ApplyStyles(RulesManagerStyles s)
    {
        base.ApplyStyles(s);

        // Styles are pushed into each grid cell element that implements IStyledControl, row by
        // row.
        foreach (GridRow r in this._grid.Children)
        {
            foreach (Element e in r.Children)
            {
                var control = e as IStyledControl;
                if (control != null)
                {
                    control.ApplyStyles(s);
                }
            }
        }

        this.Style.Border = DrawingHelpers.DpiScaling.ScaleInt(1);
        this.Style.Corners = s.DropDowns.Corners;
    }
    
    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s?.DropDowns.Form;
    }
    #endregion

    #region IDisposable
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unhooks the OK and Cancel handlers before disposing the buttons, then releases each
            // text box.
            if (this._ok != null)
            {
                this._ok.OkClicked -= new EventHandler(_ok_OKButtonClick);
                this._ok.CancelButtonClick -= new EventHandler(_ok_CancelButtonClick);
                this._ok.Dispose();
            }

            this.Dispose(this._r);
            this.Dispose(this._g);
            this.Dispose(this._b);
            this.Dispose(this._hex);
        }
    }

    private void Dispose(ValidatingTextBox r)
    {
        if (r != null)
        {
            // Handlers are detached only when the inner TextBox exists; the wrapper itself is
            // disposed either way.
            if (r.TextBox != null)
            {
                r.EndEdit -= new EventHandler(OnValueChanged);
                r.TextBox.KeyPress -= new KeyPressEventHandler(Digits_KeyPress);
            }

            r.Dispose();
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
