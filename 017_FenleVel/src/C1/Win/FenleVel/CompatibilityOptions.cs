using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using C1.FenleVel;
using C1.Win.Themes.Shared;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Compatibility options that allow to revert behavior of <see cref="FenleVelPane"/>
	/// and the behavior of its component subsystems to versions prior to 2008 v2.
	/// </summary>
	public class CompatibilityOptions
	{
		/// <summary>
		/// Each _default constant feeds the DefaultValue attribute of the matching property.
		/// </summary>
		const bool	_defaultLegacyPageBorder = false;
		const bool	_defaultLegacyMouseTrack = false;
		const bool	_defaultHideMarginsOnSingleClick = false;
		const bool	_defaultDefaultSmoothingMode = false;
		/// <summary>
		/// ClipboardHtmlSupport reports DefaultValue true, and its bit is set in
		/// _defaultCompatOptions, so a new or Reset object returns true for it.
		/// </summary>
		const bool	_defaultClipboardHtmlSupport = true;

		/// <summary>
		/// Each option is one bit in _flags, and the values must stay distinct powers of two.
		/// </summary>
		const int	LegacyPageBorderFlag = 0x0001;
		const int	LegacyMouseTrackFlag = 0x0002;
		const int	HideMarginsOnSingleClickFlag = 0x0004;
		const int	DefaultSmoothingModeFlag = 0x0008;
		const int	ClipboardHtmlSupportFlag = 0x0010;

		const int	_defaultCompatOptions = ClipboardHtmlSupportFlag;
		int			_flags = _defaultCompatOptions;

		/// <summary>
		/// Copies the compatibility options to the specified <see cref="CompatibilityOptions"/> object.
		/// </summary>
		/// <param name="source">The source <see cref="CompatibilityOptions"/> object to copy from.</param>
		public void AssignFrom(CompatibilityOptions source)
		{
			// Copies the whole bit set at once, so every option is replaced, and a null source
			// throws.
			_flags = source._flags;
		}

		/// <summary>
		/// Resets the compatibility options to default values.
		/// </summary>
		public void Reset()
		{
			_flags = _defaultCompatOptions;
		}

		/// <summary>
		/// Returns a value that indicates whether the compatibility options are different from their default values.
		/// </summary>
		/// <returns><b>True</b> if the compatibility options are different from their default values, <b>false</b> otherwise.</returns>
		public bool ShouldSerialize()
		{
			// Any bit that differs from the default bit set counts as non-default.
			return _flags != _defaultCompatOptions;
		}

		internal static bool GetFlag(int flags, int flag)
		{
			return (flags & flag) != 0;
		}


		internal static void SetFlag(ref int flags, int flag, bool bitValue)
		{
			// Sets or clears only the given bits and leaves the other options unchanged.
			if (bitValue)
				flags |= flag;
			else
				flags &= ~flag;
		}

		/// <summary>
		/// If <b>True</b>, <see cref="FenleVelPane"/> will use legacy versions of methods
		/// to draw shadows around page images.
		/// </summary>
		[DefaultValue(_defaultLegacyPageBorder)]
		[C1Description("CompatibilityOptions.LegacyPageBorder", "Indicates whether FenleVelPane should use legacy method to draw shadows around pages.")]
		public bool LegacyPageBorder
		{
			get { return GetFlag(_flags, LegacyPageBorderFlag); }
			set { SetFlag(ref _flags, LegacyPageBorderFlag, value); }
		}

		/// <summary>
		/// If <b>True</b>, <see cref="FenleVelPane"/> will use legacy versions of methods
		/// to draw mouse tarck on rulers in case <see cref="FenleVelPane.TrackMousePosition"/> is <b>True</b>.
		/// </summary>
		[DefaultValue(_defaultLegacyMouseTrack)]
		[C1Description("CompatibilityOptions.LegacyMouseTrack", "Indicates whether FenleVelPane should use legacy method to draw mouse tracks on rulers if TrackMousePosition is true.")]
		public bool LegacyMouseTrack
		{
			get { return GetFlag(_flags, LegacyMouseTrackFlag); }
			set { SetFlag(ref _flags, LegacyMouseTrackFlag, value); }
		}

		/// <summary>
		/// If <b>True</b>, single mouse click will hide/show margins in <see cref="FenleVelPane"/> by default.
		/// If <b>False</b>, double mouse click is required to hide/show margins.
		/// </summary>
		[DefaultValue(_defaultHideMarginsOnSingleClick)]
		[C1Description("CompatibilityOptions.HideMarginsOnSingleClick", "Indicates whether a single mouse click (rather than a double click) should hide/show page margins in FenleVelPane.")]
		public bool HideMarginsOnSingleClick
		{
			get { return GetFlag(_flags, HideMarginsOnSingleClickFlag); }
			set { SetFlag(ref _flags, HideMarginsOnSingleClickFlag, value); }
		}

		/// <summary>
		/// If <b>False</b> pages are drawn using SmoothingModeAntialias mode.
		/// If <b>True</b> default SmoothingMode is used.
		/// </summary>
		[DefaultValue(_defaultDefaultSmoothingMode)]
		[C1Description("CompatibilityOptions.DefaultSmoothingMode", "Indicates whether default System.Drawing.Drawing2D.SmoothingMode is used to draw preview pages. If this value is false, pages are drawn using antialiased smoothing mode.")]
		public bool DefaultSmoothingMode
		{
			get { return GetFlag(_flags, DefaultSmoothingModeFlag); }
			set { SetFlag(ref _flags, DefaultSmoothingModeFlag, value); }
		}


		/// <summary>
		/// If <b>True</b> CF_HTML format is supported when 
		/// selection is copied to clipboard.
		/// </summary>
		[DefaultValue(_defaultClipboardHtmlSupport)]
		[C1Description("CompatibilityOptions.ClipboardHtmlSupport", "Indicates whether CF_HTML clipboard format is provided when copying selection to clipboard.")]
		public bool ClipboardHtmlSupport
		{
			get { return GetFlag(_flags, ClipboardHtmlSupportFlag); }
			set { SetFlag(ref _flags, ClipboardHtmlSupportFlag, value); }
		}
	}
}
