/*
 * Wraps a framework style for a group element together with three state sub-styles, Hot, Pressed
 * and Disabled. Corners, Padding, Margins and vertical alignment are set on the main style, and
 * HotCore, PressedCore and DisabledCore copy them into each state after construction, after
 * LoadFromSettings and when a state property is assigned. The state properties build a new
 * BaseGroupStyle wrapper over the matching sub-style on every read. The serialization checks
 * compare each value with the theme's Group style and together make up IsDefaultStyle.
 */
using System;
using C1.Framework;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Defines style attributes for the group column.
	/// </summary>
	public class GroupStyle : BaseGroupStyle
	{
		#region Constructor

		/// <summary>
		/// Creates new state sub-styles named after this style, so "Group" gives Group\Hot,
		/// Group\Pressed and Group\Disabled, the names BaseGroupStyle.DefaultStyle recognises.
		/// </summary>
		internal GroupStyle(string name)
			: base(name)
		{
			FrameworkStyle.Hot = new C1.Framework.Style(Name + "\\Hot");
			FrameworkStyle.Pressed = new C1.Framework.Style(Name + "\\Pressed");
			FrameworkStyle.Disabled = new C1.Framework.Style(Name + "\\Disabled");

			Initialize();
		}

		internal GroupStyle(C1.Framework.Style style)
			: base(style)
		{
			Initialize();
		}

		/// <summary>
		/// Renames the passed style's existing state sub-styles to follow the given name, so those
		/// sub-styles must already exist.
		/// </summary>
		internal GroupStyle(C1.Framework.Style style, string name)
			: base(style, name)
		{
			style.Hot.Name = Name + "\\Hot";
			style.Pressed.Name = Name + "\\Pressed";
			style.Disabled.Name = Name + "\\Disabled";

			Initialize();
		}

		void Initialize()
		{
			// Alignment is set before the Core calls so that the states take Bottom as well.
			if (FrameworkStyle != null)
			{
				FrameworkStyle.VerticalAlignment = Framework.Alignment.Bottom;
			}

			HotCore();
			PressedCore();
			DisabledCore();
		}

		#endregion

		#region Properties

		#region Corners

		[C1Description("Style.Corners", "Gets or sets the radii of the element corners.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual int Corners
		{
			// Only the left-top radius is read back; the setter builds a new Corners from the
			// single value.
			get { return FrameworkStyle.Corners.LeftTop; }
			set { FrameworkStyle.Corners = new Corners(value); }
		}

		/// <summary>
		/// Compares against the theme's Group style through defaultChrome, so a ThemeProvider is
		/// needed.
		/// </summary>
		internal bool ShouldSerializeCorners()
		{
			return !Corners.Equals(defaultChrome.Corners);
		}
		internal void ResetCorners()
		{
			this.Corners = defaultChrome.Corners;
		}

		#endregion

		#region Padding

		[C1Description("Style.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Padding
		{
			get { return FrameworkStyle.Padding; }
			set { FrameworkStyle.Padding = value; }
		}

		internal bool ShouldSerializePadding()
		{
			return !Padding.Equals(defaultChrome.Padding);
		}
		internal void ResetPadding()
		{
			this.Padding = defaultChrome.Padding;
		}

		#endregion

		#region Margins

		[C1Description("Style.Margins", "Gets or sets the thickness of the margins around the element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual Thickness Margins
		{
			get { return FrameworkStyle.Margins; }
			set { FrameworkStyle.Margins = value; }
		}

		internal bool ShouldSerializeMargins()
		{
			return !Margins.Equals(defaultChrome.Margins);
		}
		internal void ResetMargins()
		{
			this.Margins = defaultChrome.Margins;
		}

		#endregion

		#region Hot

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("Style.Hot", "Gets or sets the style to be used when the element is hot.")]
		public BaseGroupStyle Hot
		{
			get
			{
				// The wrapper gets the fixed name Group\Hot, so its theme default is the Group
				// style's Hot; Pressed and Disabled follow the same pattern.
				BaseGroupStyle cs = new BaseGroupStyle(FrameworkStyle.Hot, "Group\\Hot");
				cs.ThemeProvider = this.ThemeProvider;
				return cs;
			}
			set
			{
				// Copies the assigned style's framework settings into the Hot sub-style instead of
				// replacing it, then reapplies the main style's geometry on top.
				if (Hot != null)
				{
					Hot.CopyFromStyle(value.FrameworkStyle);
				}

				HotCore();
			}
		}

		internal bool ShouldSerializeHot()
		{
			return !Hot.IsDefaultStyle;
		}
		internal void ResetHot()
		{
			Hot.CopyFromBaseStyle();
		}

		#endregion

		#region Pressed

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("Style.Pressed", "Gets or sets the style to be used when the element is pressed.")]
		public BaseGroupStyle Pressed
		{
			get
			{
				BaseGroupStyle cs = new BaseGroupStyle(FrameworkStyle.Pressed, "Group\\Pressed");
				cs.ThemeProvider = this.ThemeProvider;
				return cs;
			}
			set
			{
				if (Pressed != null)
				{
					Pressed.CopyFromStyle(value.FrameworkStyle);
				}

				PressedCore();
			}
		}

		internal bool ShouldSerializePressed()
		{
			return !Pressed.IsDefaultStyle;
		}
		internal void ResetPressed()
		{
			Pressed.CopyFromBaseStyle();
		}
		#endregion

		#region Disabled

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("Style.Disabled", "Gets or sets the style to be used when the element is disabled.")]
		public BaseGroupStyle Disabled
		{
			get
			{
				BaseGroupStyle cs = new BaseGroupStyle(FrameworkStyle.Disabled, "Group\\Disabled");
				cs.ThemeProvider = this.ThemeProvider;
				return cs;
			}
			set
			{
				if (Disabled != null)
				{
					Disabled.CopyFromStyle(value.FrameworkStyle);
				}

				DisabledCore();
			}
		}

		internal bool ShouldSerializeDisabled()
		{
			return !Disabled.IsDefaultStyle;
		}
		internal void ResetDisabled()
		{
			Disabled.CopyFromBaseStyle();
		}

		#endregion

		#endregion

		#region Private

		/// <summary>
		/// Puts the main style's corners, padding, margins and vertical alignment on the Hot
		/// sub-style, overriding whatever the state held for these four values.
		/// </summary>
		void HotCore()
		{
			FrameworkStyle.Hot.Corners = FrameworkStyle.Corners;
			FrameworkStyle.Hot.Padding = FrameworkStyle.Padding;
			FrameworkStyle.Hot.Margins = FrameworkStyle.Margins;

			FrameworkStyle.Hot.VerticalAlignment = FrameworkStyle.VerticalAlignment;
		}

		void PressedCore()
		{
			FrameworkStyle.Pressed.Corners = FrameworkStyle.Corners;
			FrameworkStyle.Pressed.Padding = FrameworkStyle.Padding;
			FrameworkStyle.Pressed.Margins = FrameworkStyle.Margins;

			FrameworkStyle.Pressed.VerticalAlignment = FrameworkStyle.VerticalAlignment;
		}

		void DisabledCore()
		{
			FrameworkStyle.Disabled.Corners = FrameworkStyle.Corners;
			FrameworkStyle.Disabled.Padding = FrameworkStyle.Padding;
			FrameworkStyle.Disabled.Margins = FrameworkStyle.Margins;

			FrameworkStyle.Disabled.VerticalAlignment = FrameworkStyle.VerticalAlignment;
		}

		#endregion

		/// <summary>
		/// Theme Group style cast from DefaultStyle; null when no ThemeProvider is set.
		/// </summary>
		private GroupStyle defaultChrome { get { return (GroupStyle)DefaultStyle; } }

		#region Internal methods

		internal override void LoadFromSettings(ThemeReader other)
		{
			base.LoadFromSettings(other);

			// Each state loads through its wrapper, whose settings path ends in Group\Hot,
			// Group\Pressed or Group\Disabled.
			Hot.LoadFromSettings(other);
			Pressed.LoadFromSettings(other);
			Disabled.LoadFromSettings(other);

			GroupStyle def = defaultChrome;

			// Geometry is read only when a theme default exists, with that default's values passed
			// as the fallback.
			if (def != null)
			{
				this.Margins = GetThickness(other, this.SettingsPath + "\\Margins", def.Margins);
				this.Padding = GetThickness(other, this.SettingsPath + "\\Padding", def.Padding);
				this.Corners = other.GetInt(this.SettingsPath + "\\Corners", def.Corners);
			}

			// Runs after the reads so the states take the freshly loaded geometry, replacing any
			// of these four values their own loads produced.
			HotCore();
			PressedCore();
			DisabledCore();
		}

		internal override void CopyFromStyle(C1.Framework.Style other)
		{
			base.CopyFromStyle(other);

			Hot.CopyFromStyle(other.Hot);
			Pressed.CopyFromStyle(other.Pressed);
			Disabled.CopyFromStyle(other.Disabled);

			this.Margins = other.Margins;
			this.Padding = other.Padding;
			// Only the left-top radius of the other style's corners is kept, matching the Corners
			// property.
			this.Corners = other.Corners.LeftTop;
		}

		internal override bool IsDefaultStyle
		{
			// True only when the base check passes and none of margins, padding, corners or the
			// three states differ from the theme.
			get { return base.IsDefaultStyle && !ShouldSerializeMargins() && !ShouldSerializePadding() && !ShouldSerializeCorners() && !ShouldSerializeHot() && !ShouldSerializePressed() && !ShouldSerializeDisabled(); }
		}

		/// <summary>
		/// Unlike the base version, this returns the theme's Group style for any name, which is why
		/// defaultChrome can cast it to GroupStyle.
		/// </summary>
		internal override BasePropStyle DefaultStyle
		{
			get
			{
				if (ThemeProvider != null)
				{
					return ((GroupPanelStyles)ThemeProvider.CachedTheme).Group;
				}

				return null;
			}
		}

		#endregion
	}
}
