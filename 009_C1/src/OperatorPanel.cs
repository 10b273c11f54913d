/*
 * A row of OperatorButtons built once from a fixed operator table. Each entry gives a key, the
 * symbol shown on the button and the text to send. Clicking a button passes that text to
 * Help.RefreshItems. The panel takes its look from the ButtonPanel theme. Its
 * UpdateStyle(DynamicStyle) override colors each button's icon by the button's pressed or hot
 * state. getImage loads an embedded image for black and asks the image cache for a tinted image
 * for any other color.
 */
using System.Collections.Generic;
using System.Drawing;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class OperatorPanel : RowPanel, IExpressionPanel
{
    ImageCache _imageCache;
    EditorPanel _parent;
    /// <summary>
    /// Each entry holds [0] the key, [1] the symbol and [2] the text to send. Operators are padded
    /// with spaces, such as " Mod ", and the quotes entry sends a single double quote.
    /// </summary>
    List<string[]> _list;

    public OperatorPanel(EditorPanel parent)
    {
        _parent = parent;
        initialize();
    }

    public ExpressionEditorPanelTheme Theme
    { get { return _parent.Theme; } }

    public ExpressionItemManager Help
    { get { return _parent.ThemeSource; } }

    public void UpdateStyle()
    {
        if (Style == null)
        { Style = new Style(); }

        Theme.ButtonPanel.ApplyToStyle(Style);

        // Children holds only the OperatorButtons added in initialize.
        foreach (OperatorButton element in Children)
        {
            if(element != null)
            { element.UpdateStyle(); }
        }

        SetDirty(true);
    }

    private void initializeOperators()
    {
        OperatorPanel parent = this;

        List<string[]> list = new List<string[]>()
            {
                new string[] { "Plus", "+", " + " },
                new string[] { "Minus", "-", " - " },
                new string[] { "Multiply", "×", " * " },
                new string[] { "Divide", "÷", " / " },
                new string[] { "Modulus", "%", " Mod " },
                new string[] { "Equal", "=", " = " },
                new string[] { "NotEqual", "≠", " <> " },
                new string[] { "LessOrEqual", "≤", " <= " },
                new string[] { "LessThan", "<", " < " },
                new string[] { "GreaterThan", ">", " > " },
                new string[] { "GreaterOrEqual", "≥", " >= " },
                new string[] { "Concatenation", "&", " & " },
                new string[] { "Quotes", "”", "\"" },
            };

        parent._list = list;

    }

    private Image getImage(string name, Color color)
    {
        Image image;
        // Black uses the embedded image name + ".png" unchanged; any other color comes tinted from
        // the cache.
        if (color == Color.Black)
        { image = ImageCache.LoadEmbeddedImage(name + ".png"); }
        else
        { image = _imageCache.GetTintedImage(name, color); }
        return image;
    }

    private void initialize()
    {
        _imageCache = new ImageCache();

        if (Style == null)
        { Style = new Style(); }

        _parent.Theme.ButtonPanel.ApplyToStyle(Style);

        // The table must exist before the loop below creates the buttons.
        initializeOperators();

        foreach (string[] item in _list)
        {
            // Each foreach iteration has its own item variable, so every lambda sends the text
            // from its own entry.
            OperatorButton button = new OperatorButton(item[0], item[1], this, () => insertOperator(item[2]));
            Children.Add(button);
        }
    }

    private void insertOperator(string text)
    {
        // Nothing is sent when Help is null.
        if (Help != null)
        { Help.RefreshItems(text); }
    }

    protected override bool UpdateStyle(DynamicStyle style, Element elem)
    {
        // Only icon elements named ImgeCell inside an OperatorButton are handled here; pressed
        // wins over hot, and only ForeColor is set.
        if (style.Name == "ImgeCell")
        {
            OperatorButton button = elem.Parent as OperatorButton;
            if (button != null)
            {
                BaseImageButtonStyle s = Theme.ImageButton;

                if (button.IsPressed)
                {
                    s = Theme.ImageButton.Pressed;
                }
                else if (button.IsHot)
                {
                    s = Theme.ImageButton.Hot;
                }

                style.ForeColor = s.ForeColor;
                return true;
            }
        }

        return base.UpdateStyle(style, elem);
    }
}
