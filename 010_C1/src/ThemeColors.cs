using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;

/// <summary>
/// Text form is a type keyword followed by that type's fields, written and read as tokens. Each
/// subclass must be registered in the static constructor.
/// </summary>
internal abstract class ThemeBrush : ICloneable
{
	#region Private fields

	/// <summary>
	/// List of brush keywords and their corresponding class
	/// </summary>
	static Dictionary<Type, string> brushTypeToKeywordMapping;
	static Dictionary<string, BrushFactory> keyWordToTypeMapping;

	#endregion

	#region External properties

	/// <summary>
	/// Create and returns a brush based on the current brush settings.
	/// </summary>
	/// <param name="drawRect">The rectangle to use if the brush require a specific size / drawing area.</param>
	/// <returns>A new brush</returns>
	public abstract Brush CreateBrush(Rectangle drawRect);
	#endregion

	#region Static constructor
	/// <summary>
	/// Keywords and types must be unique. A duplicate makes Dictionary.Add throw, which fails the
	/// type initializer and makes ThemeBrush unusable.
	/// </summary>
	static ThemeBrush()
	{
		brushTypeToKeywordMapping = new Dictionary<Type, string>();
		keyWordToTypeMapping = new Dictionary<string, BrushFactory>();

		AddTypeToMapping(typeof(ThemeSolidBrush), "ThemeSolidBrush", () =>
		{
			return new ThemeSolidBrush();
		});

		AddTypeToMapping(typeof(ThemeTwoColorLinearBrush), "ThemeTwoColorLinearBrush", () =>
		{
			return new ThemeTwoColorLinearBrush();
		});
		
		AddTypeToMapping(typeof(ThemeMultiColorLinearBrush), "ThemeMultiColorLinearBrush", () =>
		{
			return new ThemeMultiColorLinearBrush();
		});

		AddTypeToMapping(typeof(ThemeTwoColorRadialBrush), "ThemeTwoColorRadialBrush", () =>
		{
			return new ThemeTwoColorRadialBrush();
		});
		
		AddTypeToMapping(typeof(ThemeMultiColorRadialBrush), "ThemeMultiColorRadialBrush", () =>
		{
			return new ThemeMultiColorRadialBrush();
		});
	}

	private static void AddTypeToMapping(Type type, string typeName, BrushFactory creator)
	{
		brushTypeToKeywordMapping.Add(type, typeName);
		keyWordToTypeMapping.Add(typeName, creator);
	}
	#endregion

	#region External methods

	#region CreateCopy()

	/// <summary>
	/// Create a new instance of a brush and returns it
	/// </summary>
	/// <returns>The new brush created</returns>
	public ThemeBrush CreateCopy()
	{
		// Needs a public parameterless constructor on the runtime type. The copy is only as
		// complete as that type's CopyFrom.
		ThemeBrush newBrush = (ThemeBrush)Activator.CreateInstance(this.GetType());
		newBrush.CopyFrom(this);
		return newBrush;
	}
	#endregion

	#region Serialize()
	public string Serialize()
	{
		ThemeTokenStream themeData = new ThemeTokenStream();

		// A subclass that was never registered throws KeyNotFoundException here.
		themeData.Write(brushTypeToKeywordMapping[this.GetType()]);
		WriteFields(themeData);

		return themeData.GetText();
	}
	#endregion

	#region AreEqual()
	public static bool AreEqual(ThemeBrush info1, ThemeBrush info2)
	{
		if (info1 == null && info2 == null) return true;
		// With exactly one side null the result is false; with both non-null, the first brush's
		// Equals decides.
		if (info1 == null && info2 != null || info1 != null && info2 == null) return false;
		return info1.Equals(info2);
	}
	#endregion

	#region Shared methods
	public static bool TryParse(string nodeStr, out ThemeBrush result)
	{
		result = null;
		ThemeTokenStream themeData = new ThemeTokenStream(nodeStr);
		// An empty string yields no token, so parsing fails.
		if (!themeData.Read())
			return false;
		
		BrushFactory creator;
		// Keyword matching uses the default, case-sensitive string comparer.
		if (!ThemeBrush.keyWordToTypeMapping.TryGetValue(themeData.Value, out creator))
			return false;
		
		ThemeBrush brush = creator();
		// On failure the partly read brush is dropped and result stays null.
		if (!brush.ReadFields(themeData))
			return false;

		result = brush;
		return true;
	}
	#endregion

	#endregion

	#region Abstract methods

	#region CopyFrom()

	/// <summary>
	/// Copy value from another instance to this one
	/// </summary>
	/// <param name="brush"></param>
	public abstract void CopyFrom(ThemeBrush brush);
	#endregion
	#endregion

	#region Protected methods

	#region Abstract methods

	#region WriteFields()
	/// <summary>
	/// Writes the properties of a theme brush in a string format. The string is going to be used to save the value back to a theme file
	/// </summary>
	/// <param name="stream">Token stream used to build the string</param>
	protected abstract void WriteFields(ThemeTokenStream stream);
	#endregion

	#region ReadFields()
	protected abstract bool ReadFields(ThemeTokenStream stream);
	#endregion

	#endregion
	#endregion

	#region Public abstract methods
	public abstract bool IsGradient();
	#endregion

	#region ICloneable interface
	object ICloneable.Clone()
	{
		return this.CreateCopy();
	}
	#endregion

	#region Private helper nested classes

	#region BrushFactory
	/// <summary>
	/// Local delegate to dynamical create brush classes without using activator.
	/// </summary>
	private delegate ThemeBrush BrushFactory();
	#endregion
	#endregion
}

#region ThemeSolidBrush
/// <summary>
/// Class for drawing solid color brushes that has been defined in the theme.
/// </summary>
internal class ThemeSolidBrush : ThemeBrush
{
	#region Private fields
	private static readonly Color DefaultColor = System.Drawing.Color.Transparent;
	/// <summary>
	/// Transparent by default, so a fresh brush draws nothing until a colour is set.
	/// </summary>
	private Color m_Color = DefaultColor;
	#endregion

	#region Constructors
	public ThemeSolidBrush()
	{
	}

	public ThemeSolidBrush(Color color)
	{
		m_Color = color;
	}
	#endregion

	#region Public properties
	public Color Color
	{
		get
		{
			return m_Color;
		}
		set
		{
			m_Color = value;
		}
	}
	#endregion

	#region Overrides
	protected override void WriteFields(ThemeTokenStream stream)
	{
		stream.Write(ThemeSerializer.ColorToString(m_Color));
	}

	protected override bool ReadFields(ThemeTokenStream stream)
	{
		if (!stream.Read())
			return false;

		if (!ThemeSerializer.TryParseColor(stream.Value, out m_Color))
			return false;

		return true;
	}

	public override void CopyFrom(ThemeBrush brush)
	{
		ThemeSolidBrush solidBrush = brush as ThemeSolidBrush;
		if (solidBrush != null)
		{
			m_Color = solidBrush.m_Color;
		}
	}

	/// <summary>
	/// Returns a SolidBrush instance
	/// </summary>
	/// <param name="drawRect">Not used in this case.</param>
	/// <returns>The SolidBrush instance is returned or null if the color is not set or is transparent</returns>
	public override System.Drawing.Brush CreateBrush(Rectangle drawRect)
	{
		//Don't draw if the color is empty or transparent
		if (m_Color.IsEmpty || System.Drawing.Color.Transparent == m_Color)
			return null;

		SolidBrush SolidBrush = new SolidBrush(m_Color);

		return SolidBrush;
	}

	/// <summary>
	/// Solid brushes are not gradients and don't require a drawing area.
	/// </summary>
	/// <returns>False since size won't have any influence on the brush output.</returns>
	public override bool IsGradient()
	{
		return false;
	}
	#endregion

	#region Hashcode/Equal override
	public override int GetHashCode()
	{
		return m_Color.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		var other = obj as ThemeSolidBrush;
		if (other == null) return false;
		// Compared by ARGB. GetHashCode uses Color.GetHashCode instead.
		return m_Color.ToArgb() == other.m_Color.ToArgb();
	}
	#endregion
}
#endregion

#region ThemeGradientBrush
/// <summary>
/// Base class for gradient brushes.
/// </summary>
internal abstract class ThemeGradientBrush : ThemeBrush
{
	/// <summary>
	/// Returns true since a size is required for the brush to be drawn.
	/// </summary>
	/// <returns>True</returns>
	public override bool IsGradient()
	{
		// Gradient subclasses need a non-empty drawing rectangle to build their brush.
		return true;
	}
}
#endregion
