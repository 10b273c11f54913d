/*
 * Text element for titles whose font comes from the theme's title style when that style sets one,
 * and otherwise from the inherited font enlarged by FontSizeOffset points. The derived font is
 * owned here and disposed when it is rebuilt on a later styling pass.
 */
using System;
using System.Drawing;
using C1.Framework;
using C1.Win.RulesManager.Styles;

/// <summary>
/// Представляет текстовый элемент, который используется для отображения заголовка.
/// </summary>
internal class TitleElement : StyledTextElement
{
    #region Fields
    Font _ownBorderFont;
    Int32 _deltaSize;
    #endregion

    #region Constructors

    /// <summary>
    /// Создает экземпляр класса TitleElement.
    /// </summary>
    public TitleElement(String name, Int32 deltaSize = 1)
        : base(name)
    {
		// With the default offset of 1, a 9-point inherited font becomes 10 points.
		this._deltaSize = deltaSize;
    }

	#endregion

   #region Public Members

    /// <summary>
    /// Возвращает величину приращения к размеру шрифта.
    /// </summary>
    public Int32 FontSizeOffset
    {
        get
        {
            return _deltaSize;
        }
        private set
        {
            _deltaSize = value;
        }
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);

        Font ownFont = GetStyleFont(styles);

        if (ownFont == null)
        {
            // The font derived on the previous call is released before a new one is made.
            if (_ownBorderFont != null)
            {
                _ownBorderFont.Dispose();
            }

            // the inherited font, not the one derived last time
            Style.Font = null;
            Font font = Element.GetFont(this);

            Style.Font = _ownBorderFont = new Font(font.FontFamily, font.Size + FontSizeOffset);
        }
        else
        {
            // A theme font is used as it is, with no offset.
            Style.Font = ownFont;
        }
    }

    #endregion

    #region Protected Members
    
    protected virtual Font GetStyleFont(RulesManagerStyles styles)
    {
        // Gives null when styles is null, because CreateThemeStyle returns null then.
        return ((C1.Win.RulesManager.Styles.TextStyle)CreateThemeStyle(styles))?.Font;
    }

    protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s == null ? null : s.Strings.Titles;
    }
    #endregion
}
