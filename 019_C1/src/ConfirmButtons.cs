/*
 * Lays out a row with a Cancel button and an Apply button, and turns their clicks into the panel's
 * own CancelButtonClick and OkClicked events. The constructor creates both buttons, hooks their
 * Click events and adds Cancel before Accept. AlignChildren then places every child in a row along
 * the bottom of the padded bounds. ResetHeights returns the buttons that are currently usable, and
 * Dispose detaches the Click handlers that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using C1.Framework;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using Strings = C1.Win.RulesManager.Localization.Strings;

internal class ConfirmButtons : StyledRowPanel, IStyledControl, IDisposable
{
    private AcceptButton _btnAccept;
    private CancelButton _btnCancel;

    private const int ChildSpacing = 4;

    public event EventHandler OkClicked;
    public event EventHandler CancelButtonClick;

    public ConfirmButtons()
    {
        _btnAccept = new AcceptButton();
        _btnCancel = new CancelButton();

        _btnAccept.Click += ButtonOk_Click;
        _btnCancel.Click += ButtonCancel_Click;

        // Cancel is added first, so it has index 0 in Children and is placed before Accept when
        // AlignChildren lays out indexes 0 to Count - 1.
        Children.Add(_btnCancel);
        Children.Add(_btnAccept);

        // The gap between the two buttons is the constant 4, scaled for the current DPI.
        Style = new Style
        {
            ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(ChildSpacing)
        };
    }

    /// <summary>
    /// Aligns the children.
    /// </summary>
    /// <param name="graphics">The graphics.</param>
    protected override void AlignChildren(Graphics graphics)
    {
        // Bounds is copied into a local and shrunk by the style padding on each side, so the
        // buttons are aligned inside the padding and not at the panel edge.
        var childrenBounds = this.Bounds;

        childrenBounds.X += Style.Padding.Left;
        childrenBounds.Width -= Style.Padding.Width;

        childrenBounds.Y += Style.Padding.Top;
        childrenBounds.Height -= Style.Padding.Height;

        // aligns all children horizontally 
        AlignHorizontally(childrenBounds, Alignment.Bottom, 0, Children.Count);
    }

    /// <summary>
    /// Returns only the buttons that are both visible and enabled, with Cancel before Accept; if
    /// both are hidden, the list is empty.
    /// </summary>
    public List<C1.Framework.Element> ResetHeights()
    {
        var items = new List<C1.Framework.Element>();

        if (_btnCancel.IsVisible && _btnCancel.IsEnabled)
        {
            items.Add(_btnCancel);
        }

        if (_btnAccept.IsVisible && _btnAccept.IsEnabled)
        {
            items.Add(_btnAccept);
        }

        return items;
    }

    private void ButtonOk_Click(object sender, EventArgs e)
    {
        // The Accept button, not this panel, is passed on as the sender.
        OkClicked?.Invoke(sender, e);
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        // Clicking Cancel raises CancelButtonClick, with the Cancel button as sender.
        CancelButtonClick?.Invoke(sender, e);
    }

    #region IDisposable

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only the two handlers hooked in the constructor are removed; nothing is done when
        // disposing is false.
        if (disposing)
        {
            if (this._btnAccept != null)
            {
                this._btnAccept.Click -= ButtonOk_Click;
            }

            if (this._btnCancel != null)
            {
                this._btnCancel.Click -= ButtonCancel_Click;
            }
        }
    }

    #endregion

    #region IStyledControl Members

    Style IStyledControl.Style
    {
        get { return this.Style; }
    }

    bool IStyledControl.Enabled
    {
        get { return this.Enabled; }
        set
        {
            base.Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get { return this.Visible; }
        set
        {
            base.Visible = value;
        }
    }

    #endregion

    private class AcceptButton : StyledButton
    {
        public AcceptButton()
            : base(EditorMode.ReadOnly, Strings.Apply)
        {
            this.Name = "Accept";
        }

        /// <summary>
        /// Takes the Accept button style from the theme; when styles is null, the result is null.
        /// </summary>
        protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
        {
            return styles?.Buttons.AcceptButton;
        }
    }

    private class CancelButton : StyledButton
    {
        public CancelButton()
            : base(EditorMode.ReadOnly, Strings.Cancel)
        {
            this.Name = "Cancel";
        }

        protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
        {
            return styles?.Buttons.CancelButton;
        }
    }
}
