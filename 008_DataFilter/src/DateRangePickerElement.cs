/*
 * Provides one end of a date range as a themed drop-down date editor bound to a DateRangeFilter,
 * with the isMax flag choosing whether it edits the upper or the lower end. The minimum and
 * maximum dates it reports for its calendar come from the filter, so each end stays on its own
 * side of the other. The theme is reapplied just before the calendar opens. ApplyStyle fills the
 * cached state styles that UpdateStyle then chooses among by focus, pressed and hot state, so
 * ApplyStyle must run before this element's own style is resolved.
 */
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using System;
using System.Drawing;

class DateRangePickerElement : DateEditorBase
{
    /// <summary>
    /// True for the picker of the upper end; it switches which filter values bound the calendar in
    /// GetMinDate and GetMaxDate.
    /// </summary>
    readonly bool isMax;
    readonly DateRangeFilter _dateTimeFilter;

    public DateRangePickerElement(DateRangeFilter dateTimeFilter, bool isMax = false) : base("")
    {
        _dateTimeFilter = dateTimeFilter;
        this.isMax = isMax;
        // UpdateStyle matches this style name to give the element its state-dependent colours.
        Style = new Style(this)
        {
            Name = "RangeDatePickerElement"
        };
    }

    protected DataFilterTheme Theme
    {
        get
        {
            // Resolved on each access by walking up to the enclosing DataFilterPanel, so it
            // reflects a theme change without caching anything.
            return ((DataFilterPanel)GetParentOfType(typeof(DataFilterPanel))).Theme;
        }
    }
    
    protected override bool UpdateStyle(DynamicStyle dynamicStyle, Element element)
    {
        Color backColor, borderColor, foreColor;
        // The colours come from the element being styled, not from this picker, so the drop-down
        // arrow glyph follows its own hot or pressed state.
        GetBackgroundColors(element, out backColor, out borderColor, out foreColor);
        
        if (dynamicStyle.Name == "DropDownButton")
        {
            //get arrow from the one of the calendar or datefilterEditor
            DataFilterPanel visualizer = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));
            dynamicStyle.BackImage = visualizer.GetImage(Glyphs.SpinArrowDown, backColor, borderColor, foreColor, GlyphSize.Small);
            return true;
        }
        else if (dynamicStyle.Name == "RangeDatePickerElement")
        {
            // Starts from the default editor look, then the first matching state overrides it, in
            // the order focused, pressed and hot together, pressed, hot. _defaultStyle is read
            // without a null check, so ApplyStyle must have filled it first.
            dynamicStyle.BackBrushProvider = _defaultStyle.BackBrushProvider;
            dynamicStyle.BorderBrush = _defaultStyle.BorderBrush;
            dynamicStyle.Border = _defaultStyle.Border;
            dynamicStyle.ForeColor = _defaultStyle.ForeColor;

            // only for focused state
            if ((object)_focusedStyle != null)
            {
                if ((Editor.TextBox != null) && Editor.TextBox.IsHandleCreated && Editor.TextBox.Focused)
                {
                    dynamicStyle.BorderBrush = _focusedStyle.BorderBrush;
                    dynamicStyle.Border = _focusedStyle.Border;
                    return true;
                }
            }

            // check for hot and pressed state
            if (IsPressed && IsHot)
            {
                dynamicStyle.BackBrushProvider = _hotSelectedStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _hotSelectedStyle.BorderBrush;
                dynamicStyle.ForeColor = _hotSelectedStyle.ForeColor;
                return true;
            }

            // check for pressed state
            if (IsPressed)
            {
                dynamicStyle.BackBrushProvider = _selectedStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _selectedStyle.BorderBrush;
                dynamicStyle.ForeColor = _selectedStyle.ForeColor;
                return true;
            }

            // check for hot state
            if (IsHot)
            {
                dynamicStyle.BackBrushProvider = _hotStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _hotStyle.BorderBrush;
                dynamicStyle.ForeColor = _hotStyle.ForeColor;
                return true;
            }

            // No state applies, so the default values already copied are kept.
            return true;
        }

        return base.UpdateStyle(dynamicStyle, element);
    }

    private void GetBackgroundColors(Element element, out Color backColor, out Color borderColor, out Color foreColor)
    {
        Style style;

        // Pressed is checked before hot, so an element that is both pressed and hovered uses the
        // pressed arrow colours.
        if (element.IsPressed)
        {
            style = Theme.Editor.Arrow.Pressed.GetStyle();
        }
        else if (element.IsHot)
        {
            style = Theme.Editor.Arrow.Hot.GetStyle();
        }
        else
        {
            style = Theme.Editor.Arrow.GetStyle();
        }

        backColor = style.BackColor;
        borderColor = style.BorderColor;
        foreColor = style.ForeColor;
    }

    #region ** themes

    /// <summary>
    /// State styles are created once and refilled on each ApplyStyle call, so existing references
    /// stay valid across theme changes.
    /// </summary>
    Style _hotStyle;
    Style _hotSelectedStyle;
    Style _selectedStyle;
    Style _defaultStyle;
    Style _focusedStyle;

    public override void ApplyStyle(C1.Win.Themes.BaseStyle style)
    {
        DataFilterTheme t = style as DataFilterTheme;

        t.Editor.ApplyToStyle(Style);

        // appy editor style
        if (_defaultStyle == null)
        {
            _defaultStyle = new Style();
        }
        t.Editor.ApplyToStyle(_defaultStyle);

        // apply hot style
        if (_hotStyle == null)
        {
            _hotStyle = new Style();
        }
        t.Editor.Hot.ApplyToStyle(_hotStyle);

        // apply selected style
        if (_selectedStyle == null)
        {
            _selectedStyle = new Style();
        }
        t.Editor.Selected.ApplyToStyle(_selectedStyle);

        // apply hotselected style
        if (_hotSelectedStyle == null)
        {
            _hotSelectedStyle = new Style();
        }
        t.Editor.HotSelected.ApplyToStyle(_hotSelectedStyle);

        // The focus border is two pixels wide in the theme's focus colour; with the option off the
        // style is dropped, and UpdateStyle then skips the focused case.
        if (t.ShowFocusBorder)
        {
            if (_focusedStyle == null)
            {
                _focusedStyle = new Style();
            }
            _focusedStyle.BorderColor = t.FocusBorderColor;
            _focusedStyle.Border = new Thickness(2);
        }
        else
        {
            _focusedStyle = null;
        }

        // Marks the element dirty so the new colours are picked up on the next update.
        SetDirty(true);
    }

    #endregion

    protected override void OnBeforeShowCalendar()
    {
        // Reapplies the current theme each time the calendar is about to open, so the drop-down
        // matches a theme changed since the last opening.
        ApplyTheme(Theme.GetThemeProvider());
    }

    protected override C1.DataFilter.CalendarSettings GetCalendarSettings()
    {
        return _dateTimeFilter.CalendarSettings;
    }

    /// <summary>
    /// The upper-end picker may go as high as the filter's Maximum; the lower-end picker only up to
    /// the current UpperValue, so the lower end cannot be picked above the upper end.
    /// </summary>
    protected override DateTime GetMaxDate()
    {
        if (isMax)
        {
            return _dateTimeFilter.Maximum;
        }
        return _dateTimeFilter.UpperValue;
    }

    protected override DateTime GetMinDate()
    {
        // Mirror of GetMaxDate: the upper-end picker cannot go below the current LowerValue, and
        // the lower-end picker starts at Minimum. With LowerValue L and UpperValue U, the lower
        // picker spans Minimum to U and the upper picker spans L to Maximum.
        if (isMax)
        {
            return _dateTimeFilter.LowerValue;
        }
        return _dateTimeFilter.Minimum;
    }
}
