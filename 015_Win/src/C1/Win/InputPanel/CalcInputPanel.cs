using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Framework;
using C1.Util;
using C1.Win.Localization;
using C1.Util.Licensing;


namespace C1.Win.InputPanel
{
	/// <summary>
	/// Provides data for the <see cref="CalcInputPanel.LinkClicked"/> event.
	/// </summary>
	public class LinkClickedEventArgs : EventArgs
	{
	
		#region public
		/// <summary>
		/// Initializes a new instance of the <see cref="LinkClickedEventArgs"/> class.
		/// </summary>
		/// <param name="button">A <see cref="MouseButtons"/> that represents which MouseButtons are pressed.</param>
		/// <param name="location">A <see cref="Point"/> that represents where the MouseButtons is located.</param>
		/// <param name="hRef">A <see cref="System.String"/> that represents the HRef HTML attribute.</param>
		/// <param name="target">A <see cref="System.String"/> that represents the Target HTML attribute.</param>
		public LinkClickedEventArgs( MouseButtons button, Point location, string hRef, string target )
		{
			_button = button;
			// HRef and Target are stored as passed, with no null or empty check, so handlers must
			// expect either.
			_hRef = hRef;
			_target = target;
			// The point is split into X and Y here; no other member keeps the Point itself.
			_x = location.X;
			_y = location.Y;
		}

		/// <summary>
		/// Gets the <see cref="MouseButtons"/> value indicating which mouse buttons were pressed.
		/// </summary>
		public MouseButtons Button
		{
			get
			{
				return _button;
			}
		}

		/// <summary>
		/// Gets the location of the mouse click.
		/// </summary>
		public Point Location
		{
			get
			{
				// Location is stored as two ints and rebuilt on each read, so callers get a fresh
				// Point value; X, Y and Location always agree because none of them can change
				// after construction.
				return new Point(_x, _y);
			}
		}

		/// <summary>
		/// Gets the x-coordinate of a mouse click.
		/// </summary>
		public int X
		{
			get
			{
				return _x;
			}
		}

		/// <summary>
		/// Gets the y-coordinate of a mouse click.
		/// </summary>
		public int Y
		{
			get
			{
				return _y;
			}
		}

		/// <summary>
		/// Gets the HRef property of link sender.
		/// </summary>
		public string HRef
		{
			get
			{
				return _hRef;
			}
		}

		/// <summary>
		/// Gets the Target property of link sender.
		/// </summary>
		public string Target
		{
			get
			{
				return _target;
			}
		}
		#endregion

		#region internal
		private MouseButtons _button;
		private string _hRef;
		private string _target;
		private int _x;
		private int _y;
		#endregion
	}

	/// <summary>
	/// Event argumengts passed to the <see cref="CalcInputPanel.PrepareDateTimeFormat"/> event.
	/// </summary>
	public class PrepareDateTimeFormatEventArgs : EventArgs
	{
		/// <summary>
		/// The internal constructor means only this assembly raises the event; the handler gets the
		/// same DateTimeFormatInfo instance, so changes it makes to that object are seen by whoever
		/// created the args.
		/// </summary>
		internal PrepareDateTimeFormatEventArgs( DateTimeFormatInfo dateTimeFormat )
		{
			_dtFormat = dateTimeFormat;
		}

		/// <summary>
		/// Gets the <see cref="DateTimeFormatInfo"/>.
		/// </summary>
		public DateTimeFormatInfo DateTimeFormat
		{
			get
			{
				return _dtFormat;
			}
		}

		/// <summary>
		/// The reference is set once and never replaced; only the object's contents can be adjusted
		/// through it.
		/// </summary>
		private DateTimeFormatInfo _dtFormat;
	}

	/// <summary>
	/// Event argumengts passed to the <see cref="CalcInputPanel.PrepareNumberFormat"/> event.
	/// </summary>
	public class PrepareNumberFormatEventArgs : EventArgs
	{
		/// <summary>
		/// As with the date/time args, the handler edits the passed NumberFormatInfo in place,
		/// since the property has no setter.
		/// </summary>
		internal PrepareNumberFormatEventArgs( NumberFormatInfo numberFormat )
		{
			_numberFormat = numberFormat;
		}

		/// <summary>
		/// Gets the <see cref="NumberFormatInfo"/>.
		/// </summary>
		public NumberFormatInfo NumberFormat
		{
			get
			{
				return _numberFormat;
			}
		}

		private NumberFormatInfo _numberFormat;
	}

	/// <summary>
	/// Data for the <see cref="CalcInputPanel.SpinButtonClick"/> event.
	/// </summary>
	/// <remarks>
	/// Assigning the <see cref="Handled"/> property to true prevents the built-in
	/// processing for the keystroke or mouse event.
	/// </remarks>
	public class SpinButtonClickEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of the SpinButtonClickEventArgs class.
		/// </summary>
		/// <param name="delta">The spin delta.</param>
		public SpinButtonClickEventArgs( int delta )
		{
			// Delta is taken as given: zero, negative and positive values are all accepted and
			// never clamped.
			_delta = delta;
		}

		/// <summary>
		/// Gets the wheel delta of mouse.
		/// </summary>
		public int Delta
		{
			get
			{
				return _delta;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to suppress default processing.
		/// </summary>
		public bool Handled
		{
			get
			{
				return _handled;
			}
			// Handled starts false; a handler that sets it true asks the raiser to skip its
			// built-in step, and with several subscribers the last value written is what the
			// raiser reads.
			set
			{
				_handled = value;
			}
		}

		#region private
		/// <summary>
		/// These initializers match the defaults; the constructor then overwrites the delta.
		/// </summary>
		private int _delta = 0;
		private bool _handled = false;
		#endregion
	}

	/// <summary>
	/// Provides data for the <see cref="CalcInputPanel.ToolTipLinkClicked"/> event.
	/// </summary>
	public class ToolTipLinkClickedEventArgs : EventArgs
	{

		#region public
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolTipLinkClickedEventArgs"/> class.
		/// </summary>
		/// <param name="button">A <see cref="MouseButtons"/> that represents which MouseButtons are pressed.</param>
		/// <param name="hRef">A <see cref="System.String"/> that represents the HRef HTML attribute.</param>
		/// <param name="target">A <see cref="System.String"/> that represents the Target HTML attribute.</param>
        public ToolTipLinkClickedEventArgs(MouseButtons button, string hRef, string target)
        {
            // Unlike LinkClickedEventArgs, no click position is kept, so these args carry only the
            // button and the link attributes.
            _button = button;
            _hRef = hRef;
            _target = target;
        }

        /// <summary>
        /// Gets the <see cref="MouseButtons"/> value indicating which mouse buttons were pressed.
        /// </summary>
        public MouseButtons Button
        {
            get
            {
                return _button;
            }
        }

        /// <summary>
        /// Gets the HRef property of link sender.
        /// </summary>
        public string HRef
        {
            get
            {
                return _hRef;
            }
        }

        /// <summary>
        /// Gets the Target property of link sender.
        /// </summary>
        public string Target
        {
            get
            {
                return _target;
            }
        }
        #endregion

        #region internal
        private MouseButtons _button;
        private string _hRef;
        private string _target;
        #endregion
    }
}
