/*
 * Hosts the drop-down view in a popup and sizes the popup from the owner's settings and the view's
 * own measurements. GetContentSize takes the base size and applies the owner's explicit height and
 * width when they are set. Otherwise it uses the view's column extent and its item count. Key
 * messages the form leaves unhandled are passed on to the owner. ApplyStyle copies the drop-down
 * colors and corners and hands the full style on to the view. The owner must implement
 * IDropDownMessageHandler, or the cast in the constructor throws.
 */
using C1.Win.Input;
using C1.Win.Input.Base;
using C1.Win.Input.MultiColumnCombo;
using C1.Win.Input.Styles;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Drop-down form containing the view control. (Drop-down list of the <see cref="C1.Win.Input.MultiColumnCombo.C1MultiColumnCombo"/>.)
/// </summary>
internal class ComboDropDownForm : DropDownForm
{
	private const int WM_KEYDOWN = 0x0100;
	private const int WM_KEYUP = 0x0101;
	private const int WM_CHAR = 0x0102;

	private readonly IDropDownMessageHandler _owner;

	/// <summary>
	/// Initializes a new instance of the ComboDropDownForm class.
	/// </summary>
	/// <param name="owner">The owner control.</param>
	public ComboDropDownForm(C1DropDownControlBase owner)
		: base(owner)
	{
		_owner = (IDropDownMessageHandler)owner;
	}

	/// <summary>
	/// A value of -1 for DropDownWidth or DropDownHeight means automatic. For example, with
	/// DropDownHeight -1 and MaxDropDownItems 8, the height becomes view.GetHeight(8), and the
	/// width comes from the view's columns.
	/// </summary>
	protected override Size GetContentSize()
	{
		Size size = base.GetContentSize();

		// Set control height
		if (_owner.DropDownHeight >= 0)
		{
			size.Height = _owner.DropDownHeight;
		}

        // The height is set on the hosted control before the view check, so a control that is not
        // a view still gets the explicit height.
        Control.Height = size.Height;

        // Set control width and height for the view control.
        if (Control is IDropDownView view)
		{
			if (_owner.DropDownWidth == -1)
			{
				size.Width = view.GetWidth();

				// A view with no display columns has no meaningful extent, so the popup falls back
				// to the width of the combo itself.
				if (view.Columns.Count == 0 && _owner is C1DropDownControlBase ownerControl)
				{
					size.Width = ownerControl.Width;
				}
			}
            Control.Width = size.Width;


            // The item-count height applies only when no explicit height is set; a
            // MaxDropDownItems below zero keeps the base height.
            if (_owner.DropDownHeight == -1 && _owner.MaxDropDownItems >= 0)
			{
				size.Height = view.GetHeight(_owner.MaxDropDownItems);
                Control.Height = size.Height;
            }
		}

        // Place uncalculatable indents
        int plainBorders = (PlainBorders) ? LogicalToDeviceUnits(2) : 0;
        size.Height += plainBorders;
        size.Width += plainBorders;

        return size;
	}

    protected override bool ProcessKeyPreview(ref Message m)
    {
        // Forwarding happens only when the base did not handle the message, and the result stays
        // the base result, so forwarding never marks a key as handled.
        bool processed = base.ProcessKeyPreview(ref m);
        if (!processed)
        {
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                    _owner.ProcessKeyMessage(ref m);
                    break;
                case WM_KEYUP:
                    _owner.ProcessKeyMessage(ref m);
                    break;
                case WM_CHAR:
                    _owner.PreProcessMessage(ref m);
                    break;
                default:
                    break;
            }
        }

        return processed;
    }

    /// <summary>
    /// The style must be a DropDownControlStyles, because the result of the as-cast is dereferenced
    /// without a check.
    /// </summary>
    public override void ApplyStyle(C1.Win.Themes.BaseStyle style, int monitorId)
	{
		var dropDownStyle = style as DropDownControlStyles;

		BackColor = dropDownStyle.DropDown.BackColor;
		BorderColor = dropDownStyle.DropDown.BorderColor;

		// Turning on plain borders here is what makes GetContentSize add its extra border pixels.
		PlainBorders = true;
		Corners = dropDownStyle.DropDown.Corners;

		if (Control is IDropDownView view)
		{
			view.ApplyStyle(style);
		}
	}
}
