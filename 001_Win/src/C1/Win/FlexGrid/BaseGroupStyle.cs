/*
 * Group-panel style wrapper that turns off word wrap on its framework style and reads theme
 * settings under a fixed prefix plus its name, so the name Group\Hot loads from
 * C1FlexGrid\C1FlexGridGroupPanel\Group\Hot.
 */
using System;

namespace C1.Win.FlexGrid
{
	/// <summary>
	/// Defines style attributes for the group column.
	/// This class is not intended to be used directly. Use descendant <see cref="GroupStyle"/> class instead.
	/// </summary>
	public class BaseGroupStyle : BaseContentStyle
	{
		#region ** fields

		string ns = "C1FlexGrid\\C1FlexGridGroupPanel\\";

		#endregion

		#region ** ctor

		internal BaseGroupStyle(string name) : base(name)
		{
			Initialize();
		}

		internal BaseGroupStyle(C1.Framework.Style style)
			: base(style)
		{
			Initialize();
		}

		internal BaseGroupStyle(C1.Framework.Style style, string name)
			: base(style, name)
		{
			Initialize();
		}

		void Initialize()
		{
			FrameworkStyle.WordWrap = false;
			SettingsPath = ns + Name;
		}

		#endregion

		#region ** overrides

		/// <summary>
		/// Maps the style name to the cached theme's Group style or its Hot, Pressed or Disabled
		/// sub-style; with no ThemeProvider it returns null, and any other name throws.
		/// </summary>
		internal override BasePropStyle DefaultStyle
		{
			get
			{
				if (ThemeProvider == null)
				{
					return null;
				}

				GroupStyle defStyle = ((GroupPanelStyles)ThemeProvider.CachedTheme).Group;

				switch (Name)
				{
					case "Group":
						return defStyle;
					case "Group\\Hot":
						return defStyle.Hot;
					case "Group\\Pressed":
						return defStyle.Pressed;
					case "Group\\Disabled":
						return defStyle.Disabled;
					default:
						throw new Exception("Unknown style name!");
				}
			}
		}

		#endregion
	}
}
