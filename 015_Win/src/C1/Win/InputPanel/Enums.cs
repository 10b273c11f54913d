namespace C1.Win.InputPanel
{
    /// <summary>Where the layout goes on after a component.</summary>
    public enum BreakType
    {
        /// <summary>The next component follows on the same row while it fits.</summary>
        None,
        /// <summary>The next component starts a new row.</summary>
        Row,
    }

    /// <summary>Whether a component is shown.</summary>
    public enum Visibility
    {
        /// <summary>Shown.</summary>
        Visible,
        /// <summary>Not shown, but its place is kept.</summary>
        Hidden,
        /// <summary>Not shown and takes no place.</summary>
        Collapsed,
    }

    /// <summary>Placement of content in a component.</summary>
    public enum InputContentAlignment
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight,
    }

    /// <summary>Ready-made formats of a date picker.</summary>
    public enum InputDateFormat
    {
        Custom, ShortDate, LongDate,
    }

    /// <summary>Ready-made formats of a time picker.</summary>
    public enum InputTimeFormat
    {
        Custom, ShortTime, LongTime, ShortHourAndMinute,
    }

    /// <summary>Ready-made formats of a numeric box.</summary>
    public enum InputNumberFormat
    {
        Custom, IntegerSigned, DoubleSigned, Currency, Percent,
    }

    /// <summary>Whether a combo box's text can be typed (DropDown) or only chosen (DropDownList).</summary>
    public enum InputComboBoxStyle
    {
        DropDown, DropDownList,
    }

    /// <summary>Placement of a button's image.</summary>
    public enum InputImageAlignment
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight,
    }

    /// <summary>How a button's image is sized.</summary>
    public enum InputImageScaling
    {
        Clip, Stretch, Scale,
    }
}
