/*
 * Describes theme fills (solid, linear-gradient and path-gradient) as value objects that build
 * GDI+ brushes for a rectangle and round-trip through a token text form. ThemeBrush keeps a static
 * registry that maps each registered type to a name and a factory. Serialize writes that name as
 * the first token, followed by the fields from SaveTo. TryParse reads the name, creates an
 * instance through the factory and lets LoadFrom read the remaining tokens in the same order. The
 * gradient subclasses chain SaveTo, LoadFrom and CopyFrom to their base first, so base fields come
 * first in the text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

internal abstract class ThemeBrush : ICloneable
{
	#region SerializationMapping

	/// <summary>
	/// Both maps are filled by the static constructor and only read afterwards.
	/// </summary>
	private static Dictionary<Type, string> typeToName = new Dictionary<Type, string>();
	private static Dictionary<string, ThemeBrushFactory> nameToTypeMap = new Dictionary<string, ThemeBrushFactory>();

	private delegate ThemeBrush ThemeBrushFactory();

	static ThemeBrush()
	{
		Add(typeof(SolidThemeBrush), "ThemeSolidBrush", delegate() { return new SolidThemeBrush(); });
		Add(typeof(TwoColorLinearThemeBrush), "ThemeTwoColorLinearBrush", delegate() { return new TwoColorLinearThemeBrush(); });
		Add(typeof(MultiColorLinearThemeBrush), "ThemeMultiColorLinearBrush", delegate() { return new MultiColorLinearThemeBrush(); });
		Add(typeof(BrushValue), "ThemeTwoColorRadialBrush", delegate() { return new BrushValue(); });
		Add(typeof(LinearGradientValue), "ThemeMultiColorRadialBrush", delegate() { return new LinearGradientValue(); });
	}

	private static void Add(Type type, String name,
		ThemeBrushFactory createBrush)
	{
		// Dictionary.Add throws on a repeated type or name, so each type and each name can be
		// registered once.
		typeToName.Add(type, name);
		nameToTypeMap.Add(name, createBrush);
	}

	#endregion SerializationMapping

	public ThemeBrush CloneBrush()
	{
		// Needs a public parameterless constructor on the runtime type; CopyFrom then fills the
		// new instance.
		ThemeBrush copy = (ThemeBrush)System.Activator.CreateInstance(GetType());
		copy.CopyFrom(this);
		return copy;
	}

	public string Serialize()
	{
		ThemeTokenStream parser = new ThemeTokenStream();
		// The indexer throws KeyNotFoundException for a type that the static constructor did not
		// register.
		parser.Add(typeToName[GetType()]);
		this.SaveTo(parser);
		return parser.Concatenate();
	}

	public static bool AreEqual(ThemeBrush left, ThemeBrush right)
	{
		if (left == null && right == null)
			return true;

		// Exactly one argument is null here, which counts as unequal.
		if (left == null && right != null ||
			left != null && right == null)
			return false;

		return left.Equals(right);
	}

	public static bool TryParse(string text, out ThemeBrush brush)
	{
		brush = null;

		ThemeTokenStream parser = new ThemeTokenStream(text);

		// If no first token can be read, parsing fails.
		if (!parser.NextLexem())
			return false;

		ThemeBrushFactory createBrush;
		// An unknown name fails without throwing.
		if (!nameToTypeMap.TryGetValue(parser.Token, out createBrush))
			return false;

		ThemeBrush newBrush = createBrush();
		// If loading fails, brush stays null, so callers get either a fully loaded brush or
		// nothing.
		if (!newBrush.LoadFrom(parser))
			return false;

		brush = newBrush;

		return true;
	}

	object ICloneable.Clone()
	{
		return CloneBrush();
	}

	/// <summary>
	/// SaveTo and LoadFrom must write and read the same tokens in the same order.
	/// </summary>
	protected abstract void SaveTo(ThemeTokenStream parser);
	protected abstract bool LoadFrom(ThemeTokenStream parser);

	public abstract void CopyFrom(ThemeBrush source);
	public abstract Brush CreateBrush(Rectangle rect);
	public abstract bool RequiresBounds();
}

internal class SolidThemeBrush : ThemeBrush
{
	private static readonly Color defaultColor = Color.Transparent;

	/// <summary>
	/// The transparent default means a new SolidThemeBrush paints nothing until a color is set.
	/// </summary>
	private Color _color = defaultColor;

	public SolidThemeBrush()
	{
	}

	public SolidThemeBrush(Color color)
	{
		this._color = color;
	}

	protected override void SaveTo(ThemeTokenStream p)
	{
        p.Add(ThemeValueCodec.ColorToString(this._color));
	}

	protected override bool LoadFrom(ThemeTokenStream p)
	{
		// The out argument writes straight into _color, so the field is assigned even when parsing
		// fails.
		if (!p.NextLexem() || !ThemeValueCodec.StringToColor(p.Token, out this._color))
			return false;
		return true;
	}

	public override void CopyFrom(ThemeBrush s)
	{
		SolidThemeBrush sb = s as SolidThemeBrush;
		// A source of another brush type is ignored and this instance stays unchanged.
		if (sb != null)
			this._color = sb._color;
	}

	public override Brush CreateBrush(Rectangle rect)
	{
		// With nothing visible to paint this returns null, so callers must handle a missing brush.
		if (this._color.IsEmpty ||
			this._color == Color.Transparent)
			return null;

		return new SolidBrush(Color);
	}

	public override bool RequiresBounds()
	{
		return false;
	}

	public override int GetHashCode()
	{
		return this._color.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		SolidThemeBrush o = obj as SolidThemeBrush;
		// Compares ARGB values, so a named color and an unnamed color with the same channels are
		// equal.
		return o != null && this._color.ToArgb() == o._color.ToArgb();
	}

	public Color Color
	{
		get { return _color; }
		set { _color = value; }
	}
}

internal abstract class GradientThemeBrushBase : ThemeBrush
{
	/// <summary>
	/// Gradient geometry is built from the rectangle, so callers must pass real bounds to
	/// CreateBrush.
	/// </summary>
	public override bool RequiresBounds()
	{
		return true;
	}
}

internal abstract class AngledGradientThemeBrush : GradientThemeBrushBase
{
	private const bool defaultGamma = true;
	private const float defaultGradientDegree = 0f;

	private bool _isAngleScaled = defaultGamma;
	private float _angle = defaultGradientDegree;

	protected override void SaveTo(ThemeTokenStream p)
	{
		// Tokens are the gamma flag, then the angle formatted with the invariant culture, so the
		// text does not depend on the current locale.
		p.Add(ThemeValueCodec.BoolToString(this._isAngleScaled));
		p.Add(this._angle.ToString(CultureInfo.InvariantCulture));
	}

	protected override bool LoadFrom(ThemeTokenStream p)
	{
		if (!p.NextLexem() || !ThemeValueCodec.StringToBool(p.Token, out this._isAngleScaled))
			return false;

		// Parses with the invariant culture, so "45.5" reads the same whatever the machine
		// culture.
		if (!p.NextLexem() || !float.TryParse(p.Token, NumberStyles.Any, CultureInfo.InvariantCulture, out this._angle))
			return false;

		return true;
	}

	public override void CopyFrom(ThemeBrush s)
	{
		AngledGradientThemeBrush src = s as AngledGradientThemeBrush;
		if (src != null)
		{
			this._isAngleScaled = src._isAngleScaled;
			this._angle = src._angle;
		}
	}

	public bool IsAngleScaled
	{
		get { return _isAngleScaled; }
		set { _isAngleScaled = value; }
	}

	public float Angle
	{
		get { return _angle; }
		set { _angle = value; }
	}
}

internal class TwoColorLinearThemeBrush : AngledGradientThemeBrush
{
	private static readonly Color defaultColorFrom = Color.Transparent;
	private static readonly Color defaultColorTo = Color.Transparent;

	private Color _colorFrom = defaultColorFrom;
	private Color _colorTo = defaultColorTo;
	/// <summary>
	/// _blend may be null; CreateBrush then keeps the gradient's own default falloff.
	/// </summary>
	private Blend _blend;

	protected override void SaveTo(ThemeTokenStream p)
	{
		// Calling base first gives the token order name, gamma flag, angle, start color, end
		// color, blend.
		base.SaveTo(p);
        p.Add(ThemeValueCodec.ColorToString(this._colorFrom));
        p.Add(ThemeValueCodec.ColorToString(this._colorTo));
        p.Add(ThemeValueCodec.BlendToString(this._blend));
	}

	protected override bool LoadFrom(ThemeTokenStream p)
	{
		if (!base.LoadFrom(p))
			return false;

		if (!p.NextLexem() || !ThemeValueCodec.StringToColor(p.Token, out this._colorFrom))
			return false;

		if (!p.NextLexem() || !ThemeValueCodec.StringToColor(p.Token, out this._colorTo))
			return false;

		if (!p.NextLexem() || !ThemeValueCodec.StringToBlend(p.Token, out this._blend))
			return false;

		return true;
	}

	public override void CopyFrom(ThemeBrush s)
	{
		base.CopyFrom(s);
		TwoColorLinearThemeBrush src = s as TwoColorLinearThemeBrush;
		if (src != null)
		{
			this._colorFrom = src._colorFrom;
			this._colorTo = src._colorTo;
			this._blend = src._blend;
		}
	}

	public override Brush CreateBrush(Rectangle rect)
	{
		// LinearGradientBrush cannot be built on a zero-width or zero-height rectangle, so no
		// brush is returned.
		if (rect.Width == 0 || rect.Height == 0)
			return null;

		// base. reaches the inherited float and bool, because this class declares Color members
		// with the same names.
		LinearGradientBrush brush = new LinearGradientBrush(rect, this._colorFrom, this._colorTo, base.Angle);
		brush.GammaCorrection = base.IsAngleScaled;

		if (this._blend != null)
			brush.Blend = this._blend;

		return brush;
	}

	public override int GetHashCode()
	{
		// The angle is truncated before the XOR, so 45.2 and 45.9 hash alike, while Equals still
		// compares the exact floats.
		return (int)base.Angle ^ 
			(base.IsAngleScaled ? 1 : 0) ^ 
			this._colorFrom.GetHashCode() ^ 
			this._colorTo.GetHashCode() ^ 
			(this._blend == null ? 0 : this._blend.GetHashCode());
	}

	public override bool Equals(object obj)
	{
		TwoColorLinearThemeBrush o = obj as TwoColorLinearThemeBrush;
		return o != null &&
			base.IsAngleScaled == ((AngledGradientThemeBrush)o).IsAngleScaled &&
			base.Angle == ((AngledGradientThemeBrush)o).Angle &&
			this._colorFrom.ToArgb() == o._colorFrom.ToArgb() &&
			this._colorTo.ToArgb() == o._colorTo.ToArgb() &&
			ThemeValueCodec.BlendEquals(this._blend, o._blend);
	}

	public new Color IsAngleScaled
	{
		get { return _colorFrom; }
		set { _colorFrom = value; }
	}

	public new Color Angle
	{
		get { return _colorTo; }
		set { _colorTo = value; }
	}

	public Blend Blend
	{
		get { return _blend; }
		set { _blend = value; }
	}
}

internal class MultiColorLinearThemeBrush : AngledGradientThemeBrush
{
	/// <summary>
	/// May be null; CreateBrush then leaves the plain white-to-black gradient in place.
	/// </summary>
	private ColorBlend _colorBlend;

	protected override void SaveTo(ThemeTokenStream p)
	{
		base.SaveTo(p);
        p.Add(ThemeValueCodec.ColorBlendToString(this._colorBlend));
	}

	protected override bool LoadFrom(ThemeTokenStream p)
	{
		if (!base.LoadFrom(p))
			return false;

		if (!p.NextLexem() || !ThemeValueCodec.StringToColorBlend(p.Token, out this._colorBlend))
			return false;

		return true;
	}

	public override void CopyFrom(ThemeBrush s)
	{
		base.CopyFrom(s);
		MultiColorLinearThemeBrush src = s as MultiColorLinearThemeBrush;
		if (src != null)
			this._colorBlend = src._colorBlend;
	}

	public override Brush CreateBrush(Rectangle rect)
	{
		if (rect.Width == 0 || rect.Height == 0)
			return null;

		// White and black are placeholders; InterpolationColors replaces them with the blend
		// colors when a blend is set.
		LinearGradientBrush brush = new LinearGradientBrush(rect,
			Color.White, Color.Black, Angle);
		brush.GammaCorrection = base.IsAngleScaled;
		if (this._colorBlend != null)
			brush.InterpolationColors = this._colorBlend;

		return brush;
	}

	public override int GetHashCode()
	{
		// The angle is truncated to int before being mixed in, like the two-color brush.
		return (base.IsAngleScaled ? 1 : 0) ^ (int)this.Angle ^
			(this._colorBlend == null ? 0 : this._colorBlend.GetHashCode());
	}

	public override bool Equals(object obj)
	{
		MultiColorLinearThemeBrush o = obj as MultiColorLinearThemeBrush;
		return o != null &&
			base.IsAngleScaled == ((AngledGradientThemeBrush)o).IsAngleScaled &&
			this.Angle == o.Angle &&
			ThemeValueCodec.ColorBlendEquals(this._colorBlend, o._colorBlend);
	}

	public new ColorBlend IsAngleScaled
	{
		get { return _colorBlend; }
		set { _colorBlend = value; }
	}
}

internal abstract class PathGradientThemeBrush : ThemeBrush
{
	/// <summary>
	/// Grows rect by a quarter of its size on every side and builds an ellipse in that larger box,
	/// so the original corners fall inside the ellipse. Example: a 100x40 rect at (0,0) becomes
	/// (-25,-10,150,60). The corner (50,20) from the centre gives (50/75)^2 + (20/30)^2 ≈ 0.89 &lt;
	/// 1.
	/// </summary>
	protected PathGradientBrush CreatePathBrush(Rectangle rect)
	{
		PathGradientBrush brush;
		// The path is disposed once the brush is built; the returned brush belongs to the caller.
		using (GraphicsPath path = new GraphicsPath())
		{
			rect.Inflate(rect.Width / 4, rect.Height / 4);
			path.AddEllipse(rect);
			brush = new PathGradientBrush(path);
		}

		// Center is in percent of the enlarged box. Example: the default (50,50) gives X = -25 +
		// 50*150/100 = 50 and Y = -10 + 30 = 20, the middle of the 100x40 rect.
		brush.CenterPoint = new Point(rect.Left + (int)(this._center.X * rect.Width / 100f),
			rect.Top + (int)(this._center.Y * rect.Height / 100f));

		return brush;
	}

	protected override void SaveTo(ThemeTokenStream p)
	{
        p.Add(ThemeValueCodec.PointToString(this._center));
	}

	protected override bool LoadFrom(ThemeTokenStream p)
	{
		if (!p.NextLexem() || !ThemeValueCodec.StringToPoint(p.Token, out this._center))
			return false;

		return true;
	}

	public override void CopyFrom(ThemeBrush s)
	{
		PathGradientThemeBrush src = s as PathGradientThemeBrush;
		if (src != null)
			this._center = src._center;
	}

	public override bool RequiresBounds()
	{
		return true;
	}

	public Point Center
	{
		get { return _center; }
		set { _center = value; }
	}

	private Point _center = PathGradientThemeBrush.defaultCenterPoint;
	/// <summary>
	/// Static fields are set before any instance exists, so declaring this after _center is still
	/// safe.
	/// </summary>
	private static readonly Point defaultCenterPoint = new Point(50, 50);
}
