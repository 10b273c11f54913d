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

namespace C1.Win.Themes.Shared
{
	internal interface IC1ThemeControl
	{
		void ThemeChanged( object theme );
	}
}
