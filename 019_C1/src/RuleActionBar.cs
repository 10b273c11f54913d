/*
 * Builds the small bar of glyph buttons shown next to a rule: a delete button, followed by a
 * column holding move-up and move-down buttons. The buttons are exposed as IRuleEditorSurface,
 * while ApplyStyles casts them back to IconButtonElement to swap their images between theme
 * bitmaps and built-in path icons. The bar's style, enabled and visible state are also exposed
 * through IStyledControl.
 */
using C1.Framework;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using System.Collections;

internal class RuleActionBar : RowPanel, IStyledControl
{
	/// <summary>
	/// A read-only icon button that takes its theme style from Rules.Glyph; with null styles it
	/// gets no theme style.
	/// </summary>
	private class GlyphButton : IconButtonElement
	{
		public GlyphButton(C1Icon icon)
			: base(icon, EditorMode.ReadOnly)
		{
		}

		protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
		{
			return styles?.Rules.Glyph;
		}
	}

	/// <summary>
	/// Delete uses a 24-pixel icon and the arrows use 16-pixel icons. The arrows are stacked in
	/// their own column, so they take a single slot after the delete button.
	/// </summary>
	public RuleActionBar()
	{
		DeleteButton = new GlyphButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.Delete, 24))
		{
			Name = "Delete",
			ToolTipText = Strings.ToolTip.DeleteButton
		};
		MoveUpButton = new GlyphButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.ExpressionCaption, 16))
		{
			Name = "Up",
			ToolTipText = Strings.ToolTip.UpButton
		};
		MoveDownButton = new GlyphButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.NameCaption, 16))
		{
			Name = "Down",
			ToolTipText = Strings.ToolTip.DownButton
		};
		base.Style = new Style
		{
			VerticalAlignment = Alignment.Center
		};
		ColumnPanel arrows = new ColumnPanel();
		((ArrayList)arrows.Children).Add(MoveUpButton);
		((ArrayList)arrows.Children).Add(MoveDownButton);
		((ArrayList)base.Children).Add(DeleteButton);
		((ArrayList)base.Children).Add(arrows);
	}

	public IRuleEditorSurface DeleteButton
	{
		get;
		private set;
	}

	public IRuleEditorSurface MoveUpButton
	{
		get;
		private set;
	}

	public IRuleEditorSurface MoveDownButton
	{
		get;
		private set;
	}

	/// <summary>
	/// For each button, a theme bitmap is used when the styles supply one. Otherwise the same path
	/// icon the constructor created is rebuilt, so dropping a theme restores the default look. The
	/// casts rely on the constructor having created GlyphButton instances.
	/// </summary>
	public void ApplyStyles(RulesManagerStyles styles)
	{
		if (styles?.Common.Icons.Delete != null)
		{
			(DeleteButton as IconButtonElement).SetBitmap(styles.Common.Icons.Delete, 24);
		}
		else
		{
			(DeleteButton as IconButtonElement).SetIcon(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.Delete, 24));
		}
		if (styles?.Common.Icons.UpArrow != null)
		{
			(MoveUpButton as IconButtonElement).SetBitmap(styles.Common.Icons.UpArrow, 16);
		}
		else
		{
			(MoveUpButton as IconButtonElement).SetIcon(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.ExpressionCaption, 16));
		}
		if (styles?.Common.Icons.DownArrow != null)
		{
			(MoveDownButton as IconButtonElement).SetBitmap(styles.Common.Icons.DownArrow, 16);
		}
		else
		{
			(MoveDownButton as IconButtonElement).SetIcon(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.NameCaption, 16));
		}
		DeleteButton.ApplyStyles(styles);
		MoveUpButton.ApplyStyles(styles);
		MoveDownButton.ApplyStyles(styles);
	}

	Style IStyledControl.Style => base.Style;

	bool IStyledControl.Enabled
	{
		get
		{
			return base.Enabled;
		}
		set
		{
			base.Enabled = value;
		}
	}

	bool IStyledControl.Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
		}
	}
}
