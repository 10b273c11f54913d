/*
 * Reads typed theme values from an object whose type is known only at run time. The constructor
 * looks up a fixed set of instance methods (public or not) on that object's type by name and exact
 * parameter types, and caches the MethodInfo objects. Most members then call the cached method on
 * the wrapped object with a path string and cast the result. Overloads that take a default ask
 * HasValue first and return the default for an unset path. GetBrushOrDefault turns stored brush
 * text into a ThemeBrush through ThemeBrush.TryParse.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal class ThemeValueReader
{
	/// <summary>
	/// GetMethod returns null when no method with that name and exact parameter list exists. Only
	/// the brush-text and two ApplyTheme members check for null before use, so the other members
	/// need the theme type to provide their methods.
	/// </summary>
	public ThemeValueReader(object parent)
	{
		theme = parent;
		Type nt = theme.GetType();
		Type[] types = new Type[1];
		types[0] = typeof(string);
		// Parameter types must match exactly, so an overload taking object instead of string would
		// not be found.
		mth_HasValue = nt.GetMethod("HasValue", 
					System.Reflection.BindingFlags.Public | 
					System.Reflection.BindingFlags.NonPublic | 
					System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetBool = nt.GetMethod("GetBool"
					, System.Reflection.BindingFlags.Public | 
					System.Reflection.BindingFlags.NonPublic | 
					System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetInt = nt.GetMethod("GetInt"
					, System.Reflection.BindingFlags.Public | 
					System.Reflection.BindingFlags.NonPublic | 
					System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetDouble = nt.GetMethod("GetDouble"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetColor = nt.GetMethod("GetColor"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetFont = nt.GetMethod("GetFont"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetMergedFont = nt.GetMethod("GetMergedFont"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, 
			new Type[2] {typeof(string), typeof(System.Drawing.Font)}
			, null);
		// This is the two-argument GetFont that takes a fallback font, cached separately from the
		// one-argument lookup above.
		mth_GetFont_2 = nt.GetMethod("GetFont"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null,
			new Type[2] {typeof(string), typeof(System.Drawing.Font)}, null);
		mth_GetImage = nt.GetMethod("GetImage"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetC1Icon = nt.GetMethod("GetC1Icon"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetEnumStr = nt.GetMethod("GetEnumStr"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetBlend = nt.GetMethod("GetBlend",
			BindingFlags.Public |
			BindingFlags.NonPublic |
			BindingFlags.Instance, null, types, null);
		mth_GetString = nt.GetMethod("GetString"
			, BindingFlags.Public | 
			BindingFlags.NonPublic | 
			BindingFlags.Instance, null, types, null);
		mth_GetPoint = nt.GetMethod("GetPoint"
			, BindingFlags.Public | 
			BindingFlags.NonPublic | 
			BindingFlags.Instance, null, types, null);
		mth_GetColorBlend = nt.GetMethod("GetColorBlend"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_GetBackgroundBrushStr = nt.GetMethod("GetBackgroundBrushStr"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		mth_ApplyThemeToObject = nt.GetMethod("ApplyThemeToObject"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, 
			new Type[]{typeof(object)}, null);
		mth_ApplyThemeToControlTree = nt.GetMethod("ApplyThemeToControlTree"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, 
			new Type[]{typeof(System.Windows.Forms.Control), typeof(System.Predicate<System.Windows.Forms.Control>)}, null);
		mth_IsEmpty = nt.GetMethod("IsEmpty"
			, BindingFlags.Public | 
			BindingFlags.NonPublic | 
			BindingFlags.Instance, null, types, null);
		mth_IsTreeEmpty = nt.GetMethod("IsTreeEmpty"
			, BindingFlags.Public | 
			BindingFlags.NonPublic | 
			BindingFlags.Instance, null, types, null);

		mth_GetThickness = nt.GetMethod("GetThickness"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);
		
		mth_GetCorners = nt.GetMethod("GetCorners"
			, System.Reflection.BindingFlags.Public | 
			System.Reflection.BindingFlags.NonPublic | 
			System.Reflection.BindingFlags.Instance, null, types, null);

		mth_IsHidden = nt.GetMethod("IsHidden",
			BindingFlags.Public |
			BindingFlags.NonPublic |
			BindingFlags.Instance, null, types, null);

		// Read as a public static property, so GetValue gets a null target. Its value must be a
		// Version or the cast throws; without the property, the library default version is used.
		PropertyInfo pi = nt.GetProperty("FormatVersion", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
		if (pi != null)
			this.ver = (Version)pi.GetValue(null, null);
		else
			ver = ThemeDefaults.ThemeFormatVer;
	}

	/// <summary>
	/// Exceptions thrown inside the theme method reach the caller wrapped in
	/// TargetInvocationException.
	/// </summary>
	public bool IsEmpty(string path)
	{
		return (bool)mth_IsEmpty.Invoke(theme, new object[1] {path});
	}

	public bool IsTreeEmpty(string path)
	{
		return (bool)mth_IsTreeEmpty.Invoke(theme, new object[1] { path });
	}

	public bool HasValue(string path)
	{
		return (bool)mth_HasValue.Invoke(theme, new object[1] {path});
	}

	public object GetCorners(string path)
	{
		return mth_GetCorners.Invoke(theme, new object[1] { path });
	}
	/// <summary>
	/// Unlike GetCorners(path), this returns defaultValue for an unset path instead of calling the
	/// theme.
	/// </summary>
	public object GetCorners(string path, object defaultValue)
	{
		if (HasValue(path))
			return mth_GetCorners.Invoke(theme, new object[1] { path });
		else
			return defaultValue;
	}

	public System.Windows.Forms.Padding GetThickness(string path)
	{
		return (System.Windows.Forms.Padding)mth_GetThickness.Invoke(theme, new object[1] {path});
	}
	public System.Windows.Forms.Padding GetThickness(string path, System.Windows.Forms.Padding defaultValue)
	{
		// A set path costs two reflective calls: HasValue, then the getter.
		if (HasValue(path))
			return (System.Windows.Forms.Padding)mth_GetThickness.Invoke(theme, new object[1] {path});
		else
			return defaultValue;
	}

	public bool GetBool(string path)
	{
		return (bool)mth_GetBool.Invoke(theme, new object[1] {path});
	}
	public bool GetBool(string path, bool defaultValue)
	{
		if (HasValue(path))
			return GetBool(path);
		else
			return defaultValue;
	}

	public int GetInt(string path)
	{
		return (int)mth_GetInt.Invoke(theme, new object[1] {path});
	}
	public int GetInt(string path, int defaultValue)
	{
		if (HasValue(path))
			return GetInt(path);
		else
			return defaultValue;
	}

	public double GetDouble(string path)
	{
		return (double)mth_GetDouble.Invoke(theme, new object[1] {path});
	}
	public double GetDouble(string path, double defaultValue)
	{
		if (HasValue(path))
			return GetDouble(path);
		else
			return defaultValue;
	}

	public System.Drawing.Color GetColor(string path)
	{
		return (System.Drawing.Color)mth_GetColor.Invoke(theme, new object[1] {path});
	}
	public System.Drawing.Color GetColor(string path, System.Drawing.Color defaultValue)
	{
		if (HasValue(path))
            return GetColor(path);
        else
            return defaultValue;
	}
	/// <summary>
	/// Returns defaultValue both for an unset path and for a stored Transparent or Empty color.
	/// Color == also compares known-color identity, so only those exact values match, not every
	/// zero-alpha color.
	/// </summary>
	public Color GetVisibleColor(string path, Color defaultValue)
	{
		if (!HasValue(path))
			return defaultValue;

		Color res = GetColor(path);

		if (res == Color.Transparent || res == Color.Empty)
			return defaultValue;

		return res;
	}

	public string GetEnumText(string path)
	{
		return (string)mth_GetEnumStr.Invoke(theme, new object[1] {path});
	}
	public string GetEnumTextOrDefault(string path, string defaultValue)
	{
		if (HasValue(path))
			return GetEnumText(path);
		else
			return defaultValue;
	}

	/// <summary>
	/// Any failure returns defaultValue: the theme call throwing, null text, or Enum.Parse
	/// rejecting the text, which it matches case-sensitively. If T is not an enum type, Enum.Parse
	/// throws and the default is returned as well.
	/// </summary>
	public T GetEnumOrDefault<T>(string path, T defaultValue)
	{
		if (!HasValue(path))
			return defaultValue;

		try
		{
		string valueStr = (string)mth_GetEnumStr.Invoke(theme, new object[1] { path });
			return (T)Enum.Parse(typeof(T), valueStr);
		}
		catch
		{
			return defaultValue;
		}
	}

	public System.Drawing.Font GetFont(string path)
	{
		return (System.Drawing.Font)mth_GetFont.Invoke(theme, new object[1] {path});
	}
	/// <summary>
	/// Unlike the other defaulted overloads, this skips HasValue and passes the fallback to the
	/// theme's own two-argument GetFont.
	/// </summary>
	public System.Drawing.Font GetFont(string path, System.Drawing.Font defaultValue)
	{
		return (System.Drawing.Font)mth_GetFont_2.Invoke(theme, new object[2] {path, defaultValue});
	}
	/// <summary>
	/// The fallback font goes to the theme method, which produces the merged result.
	/// </summary>
	public System.Drawing.Font GetMergedFont(string path, System.Drawing.Font defaultValue)
	{
		return (System.Drawing.Font)mth_GetMergedFont.Invoke(theme, new object[2] {path, defaultValue});
	}

	public System.Drawing.Image GetImage(string path)
	{
		return (System.Drawing.Image)mth_GetImage.Invoke(theme, new object[1] {path});
	}
	public System.Drawing.Image GetImage(string path, System.Drawing.Image defaultValue)
	{
		if (HasValue(path))
			return GetImage(path);
		else
			return defaultValue;
	}

	public object GetC1Icon(string path)
	{
		return mth_GetC1Icon.Invoke(theme, new object[1] {path});
	}
	public object GetC1Icon(string path, object defaultValue)
	{
		if (HasValue(path))
			return GetC1Icon(path);
		else
			return defaultValue;
	}
	
	public System.Drawing.Drawing2D.Blend GetBlend(string path)
	{
		return (System.Drawing.Drawing2D.Blend)mth_GetBlend.Invoke(theme, new object[1] {path});
	}

	/// <summary>
	/// When the path has no value this returns defaultValue.
	/// </summary>
	public System.Drawing.Drawing2D.Blend GetBlend(string path, System.Drawing.Drawing2D.Blend defaultValue)
	{
		if (HasValue(path))
            return (System.Drawing.Drawing2D.Blend)mth_GetBlend.Invoke(theme, new object[1] {path});
        else
            return defaultValue;
	}

	public System.Drawing.Drawing2D.ColorBlend GetColorBlend(string path)
	{
        return (System.Drawing.Drawing2D.ColorBlend)mth_GetColorBlend.Invoke(theme, new object[1] {path});
	}

	/// <summary>
	/// When the path has no value this returns defaultValue.
	/// </summary>
	public System.Drawing.Drawing2D.ColorBlend GetColorBlend(string path, 
		System.Drawing.Drawing2D.ColorBlend defaultValue)
	{
		if (HasValue(path))
            return (System.Drawing.Drawing2D.ColorBlend)mth_GetColorBlend.Invoke(theme, new object[1] {path});
        else
            return defaultValue;
	}

	public string GetString(string path)
	{
		return (string)mth_GetString.Invoke(theme, new object[1] {path});
	}
	public string GetString(string path, string defaultValue)
	{
		if (HasValue(path))
			return GetString(path);
		else
			return defaultValue;
	}

	public System.Drawing.Point GetPoint(string path)
	{
		return (System.Drawing.Point)mth_GetPoint.Invoke(theme, new object[1] {path});
	}
	public System.Drawing.Point GetPoint(string path, System.Drawing.Point defaultValue)
	{
		if (HasValue(path))
			return GetPoint(path);
		else
			return defaultValue;
	}

	/// <summary>
	/// Returns defaultValue when the theme type lacks GetBackgroundBrushStr, when the stored text
	/// is null or empty, or when the text does not parse. The text's first token must be one of the
	/// brush names registered in ThemeBrush.
	/// </summary>
	public ThemeBrush GetBrushOrDefault(string path, ThemeBrush defaultValue)
	{
		if (mth_GetBackgroundBrushStr == null)
			return defaultValue;

		string value = (string)mth_GetBackgroundBrushStr.Invoke(theme, new object[] { path });
		if (string.IsNullOrEmpty(value))
			return defaultValue;

		ThemeBrush res;
		if(!ThemeBrush.TryParse(value, out res))
			return defaultValue;

		return res;
	}

	public bool IsHidden(string path)
	{
		return (bool)mth_IsHidden.Invoke(theme, new object[1] { path });
	}

	/// <summary>
	/// Returns false without any call when the theme type has no ApplyThemeToObject; otherwise
	/// returns that method's own result.
	/// </summary>
	public bool ApplyThemeToObject(object obj)
	{
		if (mth_ApplyThemeToObject == null)
			return false;
		return (bool)mth_ApplyThemeToObject.Invoke(theme, new object[1] { obj });
	}

	public void ApplyThemeToControlTree(Control root)
	{
		// Passes null as the subtree predicate.
		ApplyThemeToControlTree(root, null);
	}
	public void ApplyThemeToControlTree(Control root, Predicate<Control> applyThemeToSubTree)
	{
		// Does nothing when the theme type lacks ApplyThemeToControlTree.
		if (mth_ApplyThemeToControlTree == null)
			return;

		mth_ApplyThemeToControlTree.Invoke(theme, new object[2] { root, applyThemeToSubTree});
	}

	/// <summary>
	/// Fixed at construction, from the theme type's static property or the library default.
	/// </summary>
	public Version FormatVersion { get { return ver; } }

#region private members
	private static System.Type[] types = new Type[] {typeof(string)};
	/// <summary>
	/// The wrapped theme; every cached MethodInfo is invoked on this instance.
	/// </summary>
	private object theme;

	private MethodInfo mth_IsEmpty;
	private MethodInfo mth_IsTreeEmpty;
		
	private MethodInfo mth_HasValue;
	private MethodInfo mth_GetBool;
	private MethodInfo mth_GetInt;
	private MethodInfo mth_GetDouble;
	private MethodInfo mth_GetColor;
	private MethodInfo mth_GetFont;
	private MethodInfo mth_GetMergedFont;
	private MethodInfo mth_GetFont_2;
	private MethodInfo mth_GetImage;
	private MethodInfo mth_GetC1Icon;
	private MethodInfo mth_GetEnumStr;
	private MethodInfo mth_GetBlend;
	private MethodInfo mth_GetString;
	private MethodInfo mth_GetPoint;
	private MethodInfo mth_GetColorBlend;
	private MethodInfo mth_GetBackgroundBrushStr;
	private MethodInfo mth_ApplyThemeToObject;
	private MethodInfo mth_ApplyThemeToControlTree;
	private MethodInfo mth_GetThickness;
	private MethodInfo mth_GetCorners;
	private MethodInfo mth_IsHidden;

	private Version ver;
#endregion
}
