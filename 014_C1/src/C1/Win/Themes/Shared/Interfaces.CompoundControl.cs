using System;

/// <summary>
/// The element type must both derive from C1.Framework.Element and implement IStyleApplier.
/// </summary>
internal interface IElementHost<TElement> : IValueHolder where TElement : C1.Framework.Element, IStyleApplier
{
	TElement Element { get; set; }

	/// <summary>
	/// Detach ends the link that Attach sets up.
	/// </summary>
	void Attach( TElement element );

	void Detach( );
}

internal interface IValueHolder
{
	event EventHandler ValueChanged;

	int Value { get; set; }
}

internal interface IStyleApplier
{
	event EventHandler StyleChanged;

	void ApplyStyle( C1.Win.Themes.BaseStyle style, int flags );
}

// IC1ThemeControl is built in 010 (010_C1/src/C1/Win/FlexGrid/C1.Win.FlexGrid.BandedView.cs); this copy stays out of the build.
#if IC1THEMECONTROL_COPY
namespace C1.Win.Themes.Shared
{
	internal interface IC1ThemeControl
	{
		void ThemeChanged( object theme );
	}
}
#endif
