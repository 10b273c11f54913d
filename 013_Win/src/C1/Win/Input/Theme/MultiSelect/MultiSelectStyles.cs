using C1.Framework;
using C1.Win.Input.MultiSelect.Localization;
using C1.Win.Themes;
using C1.Win.TreeView;
using C1.Win.TreeView.Styles;
using System.ComponentModel;
using System.Linq;

namespace C1.Win.Input.Theme.MultiSelect
{
	/// <summary>
	/// MultiSelectStyles class aggregates the properties related to the visual settings of all visual parts. 
	/// It contains all appearances that apply to the MultiSelect-derrived controls.
	/// </summary>
	public class MultiSelectStyles : BaseC1FrameworkStyle
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="MultiSelectStyles"/> class.
		/// Visual appearance settings are set by default.
		/// </summary>
		internal MultiSelectStyles(global::MultiSelectThemeProvider themeProvider) : base(themeProvider)
		{
			// Root is the path under which this theme's values are stored.
			Root = @"C1Input\C1MultiSelect";
			// These two sub-styles are held in the property bag; TagEditor and CheckList are only
			// forwarded to other objects.
			DropDownButton = new(); 
			DropDown = new();
		}
		#endregion

		#region Props

		/// <summary>
		/// Gets a value indicating whether this instance is default. When <c>True</c>, each sub-style 
		/// is default.
		/// </summary>
		[Browsable(false)]
		[StyledPropertyCollection.ExcludeFromStyledProperty]
		public override bool IsDefault
		{
			get
			{
				// The forwarded TagEditor and CheckList styles are included here, so the whole
				// theme counts as default only when they are default too.
				return DropDownButton.IsDefault &&
					DropDown.IsDefault &&
					!ShouldSerializeCheckList() &&
					TagEditor.IsDefault;
			}
		}

		/// <summary>
		/// Resets all the sub-styles to the empty (default) state.
		/// </summary>
		public new void Reset()
		{
			base.Reset();
			// base.Reset does not reach the forwarded styles, so the tag editor and check list are
			// reset explicitly.
			TagEditor.Reset();
			ResetCheckList();
		}

		/// <summary>
		/// Copies the style attributes from the specified parameter.
		/// </summary>
		/// <param name="prototype">A <see cref="BaseStyle"/> instance to copy style attributes from.</param>
		public override void Copy(BaseStyle prototype)
		{
			base.Copy(prototype);

			// copy sub-styles, if any
			var src = prototype as MultiSelectStyles;
			// The host's styles are copied only between different hosts; copying a host onto
			// itself would be a no-op.
			if (src != null && _host != src._host)
			{
				// The tag editor styles are kept on the host provider, so copying has to go
				// through the host as well.
				_host.CurrentStyle.Copy(src._host.CurrentStyle);
				_host.DefaultTheme.Copy(src._host.DefaultTheme);
			} 
		}
		#endregion

		#region Serialization
		#region DropDownButton
		/// <summary>
		/// Gets or sets style contains display attributes that determine the
		/// appearance of DropDownButton element on the screen.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("MultiSelectStyles.DropDownButton", "Gets or sets style contains display attributes that determine the appearance of DropDownButton element on the screen.")]
		public DropDownButtonStyle DropDownButton
		{
			get
			{
				return (DropDownButtonStyle)GetProperty("DropDownButton");
			}
			set
			{
				SetProperty(value, "DropDownButton");
			}
		}

		internal bool ShouldSerializeDropDownButton()
		{
			return !DropDownButton.IsDefault;
		}

		internal void ResetDropDownButton()
		{
			DropDownButton.Reset();
		}
		#endregion

		#region DropDown
		/// <summary>
		/// Gets or sets style contains display attributes that determine the
		/// appearance of DropDown form on the screen.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("MultiSelectStyles.DropDown", "Gets or sets style contains display attributes that determine the appearance of DropDown form on the screen.")]
		public DropDownStyle DropDown
		{
			get
			{
				return (DropDownStyle)GetProperty("DropDown");
			}
			set
			{
				SetProperty(value, "DropDown");
			}
		}

		internal bool ShouldSerializeDropDown()
		{
			return !DropDown.IsDefault;
		}

		internal void ResetDropDown()
		{
			DropDown.Reset();
		}
		#endregion

		#region TagEditor
		/// <summary>
		/// Gets or sets style contains display attributes that determine the
		/// appearance of TagEditor element on the screen.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("MultiSelectStyles.TagEditor", "Gets or sets style contains display attributes that determine the appearance of TagEditor element on the screen.")]
		[StyledPropertyCollection.ExcludeFromStyledProperty]
		public TagEditorStyles TagEditor
		{
			get
			{
				// While no host is attached, the getter returns null, and IsDefault or
				// ShouldSerializeTagEditor would then throw.
				if (_host != null)
				{
					return _host.CurrentStyle as TagEditorStyles;
				}
				return null;
			}
			set
			{
				if (_host != null)
				{
					// Assigning goes through the host's CurrentStyle setter, which copies the
					// value into the existing theme.
					_host.CurrentStyle = value;
				}
			}
		}

		internal bool ShouldSerializeTagEditor()
		{
			return !TagEditor.IsDefault;
		}

		internal void ResetTagEditor()
		{
			TagEditor.Reset();
		}
		#endregion

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		global::TagEditorThemeProvider _host
		{
			get
			{
				// The cast requires this style to have been created by a MultiSelectThemeProvider.
				return ((global::MultiSelectThemeProvider)ThemeProvider).Host;
			}
		}

		#region CheckList

		/// <summary>
		/// Gets or sets style contains display attributes that determine the
		/// appearance of CheckList element on the screen.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Description("MultiSelectStyles.CheckList", "Gets or sets style contains display attributes that determine the appearance of CheckList element on the screen.")]
		[StyledPropertyCollection.ExcludeFromStyledProperty]
		public CheckListStyles CheckList
		{
			get
			{
				// These are the live styles of the primary check list, not a copy, so edits here
				// change that list directly.
				return _checkList.Styles;
			}
		}

		internal bool ShouldSerializeCheckList()
		{
			return _checkList.ShouldSerializeStyles();
		}

		internal void ResetCheckList()
		{
			_checkList.ResetStyles();
		}

		[StyledPropertyCollection.ExcludeFromStyledProperty]
		C1CheckList _checkList
		{
			get
			{
				// This is null until SetCheckLists has been called.
				return ((global::MultiSelectThemeProvider)ThemeProvider).PrimaryCheckList;
			}
		}

		#endregion
		#endregion
	}
}
