/*
 * Defines a style that switches its back and fore colors between a selection pair and a saved
 * normal pair. OnStyleChanged records the base colors as the normal pair whenever the style
 * changes outside ApplySelection. ApplySelection sets _styleChanged around its own color writes,
 * so any change event those writes raise does not overwrite the saved pair.
 */
#region Usings

using System;
using System.Drawing;
using C1.Framework;

#endregion Usings

internal class SelectionStyle : Style
{
    #region Fields

    private bool _styleChanged, _saveStyles;

    #endregion Fields

    #region Constructors

    internal SelectionStyle() : base()
    {
        // _saveStyles is set only here, so recording of the normal colors is on for every
        // instance.
        _saveStyles = true;
    }

    #endregion
    #region Style colors

    private Color _bkc = SystemColors.Highlight;
    internal Color SelectedBackColor { get { return _bkc; } private set { _bkc = value; } }
    private Color _fc = SystemColors.HighlightText;
    internal Color SelectedForeColor { get { return _fc; } private set { _fc = value; } }

    #endregion Style colors

    #region Internals

    internal void SetColors(Color backColor, Color foreColor)
    {
        SelectedBackColor = backColor;
        SelectedForeColor = foreColor;
    }

    protected override void OnStyleChanged(EventArgs e)
    {
        if (_styleChanged == false && _saveStyles == true)
        {
            _save_bkc = base.BackColor;
            _save_fc = base.ForeColor;
        }
        base.OnStyleChanged(e);
    }

    private Color _save_bkc, _save_fc;
    /// <summary>
    /// Pass true to show the selection colors and false to restore the saved pair; for example,
    /// after SetColors(Red, White), true gives white text on red.
    /// </summary>
    internal void ApplySelection(bool changeContentColor)
    {
        _styleChanged = true;
        if (changeContentColor)
        {
            BackColor = SelectedBackColor;
            ForeColor = SelectedForeColor;
        }
        else
        {
            BackColor = _save_bkc;
            ForeColor = _save_fc;
        }
        _styleChanged = false;
    }
    #endregion
}
