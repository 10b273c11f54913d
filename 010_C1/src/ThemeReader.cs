using System;
using System.Reflection;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

/// <summary>
/// Class to read values from the loaded theme.
/// </summary>
internal class ThemeReader
{
	#region Private fields

	private object themeInstance;
	private Version _version;
	#endregion

	#region Constructors

	#region #ctor()
	/// <summary>
	/// Initializes the theme reader
	/// </summary>
	/// <param name="_themeInstance">The instance of the loaded theme</param>
	public ThemeReader(object _themeInstance)
	{
		// The theme is bound late, by reflection. A null theme throws at GetType.
		themeInstance = _themeInstance;
		Type type = themeInstance.GetType();

		// Each method is looked up by name and exact parameter types, and any that is not found
		// stays null. Invoking a null MethodInfo throws NullReferenceException. Only TryGetBrush,
		// ApplyThemeToObject and ApplyThemeToControlTree check for null.
		hasValueGetMethod = type.GetMethod("HasValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getBoolMethod = type.GetMethod("GetBool", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getIntMethod = type.GetMethod("GetInt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getDoubleMethod = type.GetMethod("GetDouble", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getColorMethod = type.GetMethod("GetColor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getFontMethod = type.GetMethod("GetFont", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getMergedFontMethod = type.GetMethod("GetMergedFont", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(string), typeof(Font) }, null);
		// Same name as getFontMethod; the overload is picked by its second Font parameter.
		getFontWithDefaultMethod = type.GetMethod("GetFont", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(string), typeof(Font) }, null);
		getImageMethod = type.GetMethod("GetImage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getC1IconMethod = type.GetMethod("GetC1Icon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getEnumStrMethod = type.GetMethod("GetEnumStr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getBlendMethod = type.GetMethod("GetBlend", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getColorBlendMethod = type.GetMethod("GetColorBlend", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getStringMethod = type.GetMethod("GetString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getPointMethod = type.GetMethod("GetPoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getBackgroundBrushStrMethod = type.GetMethod("GetBackgroundBrushStr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		applyThemeToObjectMethod = type.GetMethod("ApplyThemeToObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(object) }, null);
		applyThemeToControlTreeMethod = type.GetMethod("ApplyThemeToControlTree", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(Control), typeof(Predicate<Control>) }, null);
		getIsEmptyMethod = type.GetMethod("IsEmpty", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getIsTreeEmptyMethod = type.GetMethod("IsTreeEmpty", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getThicknessMethod = type.GetMethod("GetThickness", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		getCornersMethod = type.GetMethod("GetCorners", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		isHiddenMethod = type.GetMethod("IsHidden", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, stringParam, null);
		// FormatVersion is read as a static property of the theme type. A theme type without it is
		// treated as ThemeDefaults.Min.
		var formatVersion = type.GetProperty("FormatVersion", BindingFlags.Public | BindingFlags.Static);
		if (formatVersion != null)
		{
			_version = (Version)formatVersion.GetValue(null, null);
		}
		else
		{
			_version = ThemeDefaults.Min;
		}
	}
	#endregion

	#endregion

	#region Methods

	#region IsEmpty()
	/// <summary>
	/// Checks if the value for the selected path is empty
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>True if empty. False if not</returns>
	public bool IsEmpty(string path)
	{
		return (bool)getIsEmptyMethod.Invoke(themeInstance, new object[] { path });
	}
	#endregion

	#region IsTreeEmpty()
	/// <summary>
	/// Checks if the tree under the selected path is empty
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>True  if empty false if not</returns>
	public bool IsTreeEmpty(string path)
	{
		return (bool)getIsTreeEmptyMethod.Invoke(themeInstance, new object[] { path });
	}
	#endregion

	#region HasValue()
	/// <summary>
	/// Checks if a value exist for the selected path is the theme.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>True if the value exist. False if not.</returns>
	public bool HasValue(string path)
	{
		return (bool)hasValueGetMethod.Invoke(themeInstance, new object[] { path });
	}
	#endregion

	#region GetCorner()
	/// <summary>
	/// Reads a Corner value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the corner value. Null if the path does not exist in the theme.</returns>
	public object GetCorners(string path)
	{
		return getCornersMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Read a Corner value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default corner value if the path does not exists in the theme</param>
	/// <returns>Returns the corner value. Default value if the path does not exists.</returns>
	public object GetCorners(string path, object defaultValue)
	{
		// Overloads with a default cost two reflective calls: HasValue, then the getter.
		if (HasValue(path)) return getCornersMethod.Invoke(themeInstance, new object[] { path });
		return defaultValue;
	}
	#endregion

	#region GetThickness()
	/// <summary>
	/// Reads a Thickness value form the theme by the given path and returns it as a padding
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the thickness value in padding format.</returns>
	public Padding GetThickness(string path)
	{
		return (Padding)getThicknessMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a Thickness value fomr the theme by a given path and returns it as Padding
	/// </summary>
	/// <param name="path">The path to the value you want to read</param>
	/// <param name="defaultValue">Default thickness value in case the path does not exists.</param>
	/// <returns>Returns the thickness value in Padding format. Returns default value if the path does not exists.</returns>
	public Padding GetThickness(string path, Padding defaultValue)
	{
		if (HasValue(path)) return (Padding)getThicknessMethod.Invoke(themeInstance, new object[] { path });
		return defaultValue;
	}
	#endregion

	#region GetBool()
	/// <summary>
	/// Read a bool value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the bool value. Returns false if the path does not exists.</returns>
	public bool GetBool(string path)
	{
		return (bool)getBoolMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a bool value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default bool value if the path does not exists in the theme</param>
	/// <returns>Returns the bool value. Default value if the path does not exists.</returns>
	public bool GetBool(string path, bool defaultValue)
	{
		if (HasValue(path)) return GetBool(path);
		return defaultValue;
	}
	#endregion

	#region GetInt()
	/// <summary>
	/// Reads an int value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the int value. Returns 0 if the path does not exists.</returns>
	public int GetInt(string path)
	{
		return (int)getIntMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a int value from the theme by a given path an returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default int value if the path does not exists in the theme</param>
	/// <returns>Returns the int value. Defaults value if the path does not exists.</returns>
	public int GetInt(string path, int defaultValue)
	{
		if (HasValue(path)) return GetInt(path);
		return defaultValue;
	}
	#endregion

	#region GetDouble()
	/// <summary>
	/// Reads a double value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the double value. Returns 0 if the path does not exists.</returns>
	public double GetDouble(string path)
	{
		return (double)getDoubleMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a double vaue from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default double value is the path does not exist in the theme</param>
	/// <returns>Returns the double value. Default value if the path does not exists.</returns>
	public double GetDouble(string path, double defaultValue)
	{
		if (HasValue(path)) return GetDouble(path);
		return defaultValue;
	}
	#endregion

	#region GetColor()
	/// <summary>
	/// Reads a color value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the color value. Returns Color.Empty if the path does not exists.</returns>
	public System.Drawing.Color GetColor(string path)
	{
		return (Color)getColorMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a color value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default color value if the path does not exist in the theme</param>
	/// <returns>Returns the color value. Default value if the path does not exists.</returns>
	public System.Drawing.Color GetColor(string path, System.Drawing.Color defaultValue)
	{
		if (HasValue(path)) return GetColor(path);
		return defaultValue;
	}

	/// <summary>
	/// Unlike GetColor with a default, a stored Transparent or Empty also counts as unset. Color
	/// equality includes the known-colour state, so Color.FromArgb(0, 255, 255, 255) is not equal
	/// to Color.Transparent and is returned as is.
	/// </summary>
	public Color GetColorIfSet(string path, System.Drawing.Color defaultValue)
	{
		if (!HasValue(path)) return defaultValue;
		var color = GetColor(path);
		if (color == System.Drawing.Color.Transparent || color == System.Drawing.Color.Empty)
			return defaultValue;

		return color;
	}
	#endregion

	#region GetEnumStr()
	public string GetEnumStr(string path)
	{
		return (string)getEnumStrMethod.Invoke(themeInstance, new object[] { path });
	}

	public string GetEnumStrOrDefault(string path, string defaultValue)
	{
		if (HasValue(path)) return GetEnumStr(path);
		return defaultValue;
	}
	#endregion

	#region GetEnum
	/// <summary>
	/// This methods get a enum value from the theme. If its not found the default value is returned.
	/// </summary>
	/// <typeparam name="T">The enum type to use</typeparam>
	/// <param name="path">The path to the value</param>
	/// <param name="defaultValue">Default enum value</param>
	public T GetEnum<T>(string path, T defaultValue)
	{
		// The default is returned for a missing path, for a string that T does not name, and for
		// any error thrown by the theme call.
		if (!HasValue(path))
			return defaultValue;

		try
		{
			string enumValueStr = (string)getEnumStrMethod.Invoke(themeInstance, new object[] { path });

			// Enum.Parse is case-sensitive here. A numeric string such as "7" parses even if T
			// defines no such member.
			return (T)Enum.Parse(typeof(T), enumValueStr);
		}
		catch
		{
			return defaultValue;
		}
	}
	#endregion

	#region GetFont()
	/// <summary>
	/// Reads a font value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the font value. Returns null if the path does not exists.</returns>
	public Font GetFont(string path)
	{
		return (Font)getFontMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a font value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default font value if the path does not exists in the theme</param>
	/// <returns>Returns the font value. Default value if the path does not exists.</returns>
	public Font GetFont(string path, Font defaultValue)
	{
		// The theme method handles the default itself, so there is no HasValue check here.
		return (Font)getFontWithDefaultMethod.Invoke(themeInstance, new object[] { path, defaultValue });
	}

	/// <summary>
	/// Reads a font from the theme by a given path and returns it. Note that this method also expects a default font. 
	/// This means even if the path doesnt exist a font is returned based on the given one.
	/// Example: Inside the theme the font hasnt been specified with the "font" keyword. Only the size. So the default font will be used and the fontsize from the theme is used to return the final font.
	/// </summary>
	public Font GetMergedFont(string path, Font defaultValue)
	{
		return (Font)getMergedFontMethod.Invoke(themeInstance, new object[] { path, defaultValue });
	}
	#endregion

	#region GetImage()
	/// <summary>
	/// Reads a image value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the image value. Returns null if the path does not exists.</returns>
	public System.Drawing.Image GetImage(string path)
	{
		return (Image)getImageMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a image value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default imager value if the path does not exists in the theme</param>
	/// <returns>Returns the image value. Default value if the path does not exists.</returns>
	public System.Drawing.Image GetImage(string path, System.Drawing.Image defaultValue)
	{
		if (HasValue(path)) return GetImage(path);
		return defaultValue;
	}
	#endregion

	#region GetC1Icon()
	/// <summary>
	/// Reads a C1Icon value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the C1Icon value. Returns null if the path does not exists.</returns>
	public object GetC1Icon(string path)
	{
		return getC1IconMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a C1Icon value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default icon value if the path does not exists in the theme</param>
	/// <returns>Returns the C1Icon value. Default value if the path does not exists.</returns>
	public object GetC1Icon(string path, object defaultValue)
	{
		if (HasValue(path)) return GetC1Icon(path);
		return defaultValue;
	}
	#endregion

	#region GetBlend()
	/// <summary>
	/// Read a Blend instance from a selected path.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Return the Blend object or null</returns>
	public Blend GetBlend(string path)
	{
		return (Blend)getBlendMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Read a Blend instance from a selected path. It the path doesnt not exists the default value is returned.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">The default value to use.</param>
	/// <returns>Return the Blend object or null</returns>
	public Blend GetBlend(string path, Blend defaultValue)
	{
		if (HasValue(path)) return (Blend)getBlendMethod.Invoke(themeInstance, new object[] { path });
		return defaultValue;
	}
	#endregion

	#region GetColorBlend()
	/// <summary>
	/// Read a ColorBlend instance from a selected path.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Return the ColorBlend object or null</returns>
	public ColorBlend GetColorBlend(string path)
	{
		return (ColorBlend)getColorBlendMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Read a ColorBlend instance from a selected path. It the path doesnt not exists the default value is returned.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">The default value to use.</param>
	/// <returns>Return the ColorBlend object or null</returns>
	public ColorBlend GetColorBlend(string path, ColorBlend defaultValue)
	{
		if (HasValue(path)) return (ColorBlend)getColorBlendMethod.Invoke(themeInstance, new object[] { path });
		return defaultValue;
	}
	#endregion

	#region GetString()
	/// <summary>
	/// Reads a string value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the string value. Returns empty string if the path does not exists.</returns>
	public string GetString(string path)
	{
		return (string)getStringMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a string value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default string value if the path does not exists in the theme</param>
	/// <returns>Returns the string value. Default value if the path does not exists.</returns>
	public string GetString(string path, string defaultValue)
	{
		if (HasValue(path)) return GetString(path);
		return defaultValue;
	}
	#endregion

	#region GetPoint()
	/// <summary>
	/// Reads a Point value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <returns>Returns the Point value. Returns Point.Empty if the path does not exists.</returns>
	public System.Drawing.Point GetPoint(string path)
	{
		return (System.Drawing.Point)getPointMethod.Invoke(themeInstance, new object[] { path });
	}

	/// <summary>
	/// Reads a Point value from the theme by a given path and returns it.
	/// </summary>
	/// <param name="path">The path to the selected value</param>
	/// <param name="defaultValue">Default point value if the path does not exists in the theme</param>
	/// <returns>Returns the point value. Default value if the path does not exists.</returns>
	public System.Drawing.Point GetPoint(string path, System.Drawing.Point defaultValue)
	{
		if (HasValue(path)) return GetPoint(path);
		return defaultValue;
	}
	#endregion

	#region TryGetBrush()
	/// <summary>
	/// Reads a brush instance from the theme and parses it.
	/// </summary>
	/// <param name="path">The path to the theme node.</param>
	/// <param name="defaultValue">The default to use if the node doesnt exist or cannot be parsed</param>
	/// <returns>The requested brush or the defaul brush.</returns>
	public ThemeBrush TryGetBrush(string path, ThemeBrush defaultValue)
	{
		// A theme type without GetBackgroundBrushStr always yields the default.
		if (getBackgroundBrushStrMethod == null)
			return defaultValue;

		string brushStr = (string)getBackgroundBrushStrMethod.Invoke(themeInstance, new object[] { path });

		// A null or empty string and an unparsable string both fall back to the default rather
		// than throwing.
		if (string.IsNullOrEmpty(brushStr))
			return defaultValue;

		ThemeBrush themeBrush;
		if (!ThemeBrush.TryParse(brushStr, out themeBrush))
			return defaultValue;

		return themeBrush;
	}
	#endregion

	#region IsHidden()
	/// <summary>
	/// Checks if a theme path is declared as hidden
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if hidden. False if not</returns>
	public bool IsHidden(string path)
	{
		return (bool)isHiddenMethod.Invoke(themeInstance, new object[] { path });
	}
	#endregion

	#region ApplyThemeToObject()
	/// <summary>
	/// Applies any loaded theme to an instance of an object or class
	/// </summary>
	/// <param name="obj">Thee instance of an object to apply a theme to</param>
	/// <returns>True if successful. False if not</returns>
	public bool ApplyThemeToObject(object obj)
	{
		// Returns false when the theme type has no such method, so callers cannot tell that case
		// from a failed apply.
		if (applyThemeToObjectMethod == null)
			return false;

		return (bool)applyThemeToObjectMethod.Invoke(themeInstance, new object[] { obj });
	}
	#endregion

	#region ApplyThemeToControlTree()
	/// <summary>
	/// Applies a theme to a .NET control and all its children
	/// </summary>
	/// <param name="root">The .NET control to start with.</param>
	public void ApplyThemeToControlTree(Control root)
	{
		ApplyThemeToControlTree(root, null);
	}
	
	/// <summary>
	/// Applies a theme to a .NET control and all its children
	/// </summary>
	/// <param name="root">The .NET control to start with.</param>
	/// <param name="applyThemeToSubTree">A delegate to determine whether themeing the subtree <paramref name="root"/> is required.</param>
	public void ApplyThemeToControlTree(Control root, Predicate<Control> applyThemeToSubTree)
	{
		// Nothing is applied when the theme type lacks the method, and no error is reported.
		if (applyThemeToControlTreeMethod == null)
			return;

		// A null predicate is passed through to the theme as is.
		applyThemeToControlTreeMethod.Invoke(themeInstance, new object[]{ root, applyThemeToSubTree });
	}
	#endregion

	#endregion

	public Version FormatVersion
	{
		get
		{
			return _version;
		}
	}


	#region Private hidden method fields

	private MethodInfo hasValueGetMethod;
	private MethodInfo getBoolMethod;
	private MethodInfo getIntMethod;
	private MethodInfo getDoubleMethod;
	private MethodInfo getColorMethod;
	private MethodInfo getFontMethod;
	private MethodInfo getFontWithDefaultMethod;
	private MethodInfo getMergedFontMethod;
	private MethodInfo getImageMethod;
	private MethodInfo getC1IconMethod;
	private MethodInfo getEnumStrMethod;
	private MethodInfo getBlendMethod;
	private MethodInfo getColorBlendMethod;
	private MethodInfo getStringMethod;
	private MethodInfo getPointMethod;
	private MethodInfo getBackgroundBrushStrMethod;
	private MethodInfo applyThemeToObjectMethod;
	private MethodInfo applyThemeToControlTreeMethod;
	private MethodInfo getIsEmptyMethod;
	private MethodInfo getIsTreeEmptyMethod;
	private MethodInfo getThicknessMethod;
	private MethodInfo getCornersMethod;
	private MethodInfo isHiddenMethod;
	#endregion

	#region Private hidden static fields

	/// <summary>
	/// A shared signature array used for every single-string lookup.
	/// </summary>
	private static Type[] stringParam = new Type[] { typeof(string) };
	#endregion
}
