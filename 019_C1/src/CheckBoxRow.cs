/*
 * Lays out a toggle box followed by a text label in one styled row, vertically centred, with a
 * DPI-scaled gap between them. Callers reach both parts through the read-only properties.
 */
using System;
using C1.Framework;

internal class CheckBoxRow : StyledRowPanel
{
    private const int _spacing = 4;
    private LabelElement _text;
    private CheckBoxToggle _checkBox;

    public CheckBoxRow(String label)
    {
        _checkBox = new CheckBoxToggle();
        _text = new LabelElement(label);
        // The 4-unit gap is scaled to the current DPI before it becomes the child spacing.
        Style = new Style { ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(_spacing), VerticalAlignment = Alignment.Center };
        Children.Add(_checkBox);
        Children.Add(_text);
    }

    public LabelElement TitleLabel
    {
        get
        {
            return _text;
        }
        private set
        {
            _text = value;
        }
    }

    public CheckBoxToggle CheckBox
    {
        get
        {
            return _checkBox;
        }
        private set
        {
            _checkBox = value;
        }
    }
}
