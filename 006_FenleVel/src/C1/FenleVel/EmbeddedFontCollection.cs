using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using C1.FenleVel.Localization;
using C1.Util;

namespace C1.FenleVel
{
    /// <summary>
    /// Represents a collection of embedded fonts.
    /// </summary>
    public class EmbeddedFontCollection :
        System.Collections.CollectionBase
    {
        #region internal static methods

        #region FindFont, FindBestMatch
        /// <summary>
        /// Enforces the collection's uniqueness rule: no two entries may share name, charset, bold
        /// and italic. Both Add overloads call this before inserting.
        /// </summary>
        private void CheckFontExists(
            string fontName, byte charSet, bool bold, bool italic)
        {
            foreach (EmbeddedFont item in this)
            {
                if (
                    item.FontName == fontName &&
                    item.CharSet == charSet &&
                    item.Bold == bold &&
                    item.Italic == italic
                    )
                {
                    string message = string.Format(
                        Strings.EmbeddedFontCollection.Errors.FontAlreadyExists,
                        fontName, charSet, bold, italic);
                    // A duplicate is rejected with an exception rather than ignored, so callers
                    // must check with FindFont first if re-adding is possible.
                    throw new Exception(message);
                }
            }
        }

        /// <summary>
        /// Find embedded font by FontSubSet.
        /// </summary>
        /// <param name="fontSubSet">Font family name and style.</param>
        /// <returns>
        /// <see cref="EmbeddedFont"/> if found.
        /// <para>null - if not found.</para>
        /// </returns>
        internal EmbeddedFont FindMatchingFont(FontSubSet fontSubSet)
        {            
            // Unlike the charset lookups, this ignores CharSet and returns the first entry in
            // insertion order whose name and core bold/italic flags match.
            foreach (EmbeddedFont arr in this)
            {
                if (arr.FontName == fontSubSet.FontFamilyName &&  
                    arr.Bold == fontSubSet.CoreFontBold && 
                    arr.Italic == fontSubSet.CoreFontItalic
                    )
                {
                    return arr;
                }
            }
            return null;
        }

        /// <summary>
        /// Remove not used fonts (this[i].FontData == null).
        /// </summary>
        internal void RemoveFontsWithoutData()
        {
            // Walks backwards so that removing an entry does not shift the indexes still to be
            // visited.
            for(int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].FontData == null)
                {
                    this.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Try to find font which member fields 
        /// FontName, CharSet, Bold, Italic
        /// are the same as the specified font parameters.
        /// </summary>        
        /// <param name="collection">Font collection.</param>
        /// <param name="name">Font name.</param>
        /// <param name="charSet">Char set of the font.</param>
        /// <param name="bold">Specify true to make font bold.</param>
        /// <param name="italic">Specify true to make font italic.</param>        
        /// <returns>
        /// Font which member fields 
        /// FontName, CharSet, Bold, Italic
        /// are the same as the specified font parameters.
        /// <para><b>null</b> - if not found.</para>
        /// </returns>
        internal static EmbeddedFont FindFontInCollection(
            ICollection collection,
            string name, int charSet,
            bool bold, bool italic)
        {
            foreach(EmbeddedFont arr in collection)
            {
               if (arr.FontName == name)
                {
                    // int.MinValue acts as a wildcard meaning "any charset"; CreateFont relies on
                    // this to look up by name and style alone.
                    if (charSet == int.MinValue || arr.CharSet == charSet)
                    {
                        if (arr.Bold == bold && arr.Italic == italic)
                        {
                            return arr;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find the best match for the specified 
        /// font name, char set, bold and italic values.
        /// </summary>
        /// <param name="collection">Font collection.</param>
        /// <param name="name">Font name.</param>
        /// <param name="charSet">Char set of the font.</param>
        /// <param name="bold">Specify true to make font bold.</param>
        /// <param name="italic">Specify true to make font italic.</param>
        /// <returns>Embedded font if found.</returns>
        internal static EmbeddedFont FindBestFontInCollection(
            ICollection collection,
            string name, int charSet, 
            bool bold, bool italic)
        {
            // The fallback order is exact style, then bold only (when both bold and italic were
            // asked for), then regular. An italic-only or bold-only request falls straight to
            // regular. Example: bold+italic with only "Arial" regular embedded returns the regular
            // entry.
            EmbeddedFont arr = FindFontInCollection(collection, name, charSet, bold, italic);
            if (arr != null)
            {
                return arr;
            }
            else
            {
                if (bold && italic)
                {
                    arr = FindFontInCollection(collection, name, charSet, true, false);
                    if (arr != null)
                    {
                        return arr;
                    }
                }
                return FindFontInCollection(collection, name, charSet, false, false);
            }        
        }
        #endregion

        #region BuildFont
        // creates font object, using embedded font data if found
        internal static Font CreateFont(
            EmbeddedFontCollection embeddedFonts,
            string name, float size, FontStyle fontStyle, GraphicsUnit unit)
        {
            if(embeddedFonts != null)
            {
                // The charset is taken from the embedded entry rather than from the caller,
                // because int.MinValue matches any charset.
                EmbeddedFont arr = embeddedFonts.FindFont(name, int.MinValue, fontStyle);
                if (arr != null)
                {
                    System.Drawing.FontFamily fontFamily = arr.GetFontFamily();
                    // When the entry yields no family object, the font is still created by name,
                    // but with the embedded charset.
                    if(fontFamily == null)
                    {
                        return new Font(name, size, fontStyle, unit, arr.CharSet);
                    }
                    else
                    {
                        return new Font(fontFamily, size, fontStyle, unit, arr.CharSet);
                    }                    
                }
            }
            // No embedded match, or no collection at all, gives a plain font built by name with
            // the default charset.
            return new Font(name, size, fontStyle, unit);            
        }

        // convert string into font object
        internal static Font ParseFontString(
            EmbeddedFontCollection embeddedFonts,
            string s, 
            ITypeDescriptorContext context, 
            CultureInfo culture)
        {
            if (s == null)
            {
                return null;
            }
            // Whitespace-only input is treated like null, so both return no font instead of
            // throwing.
            s = s.Trim();
            if (s.Length == 0)
            {
                return null;
            }
            if (culture == null)
            {
                // A null culture falls back to the invariant culture, whose list separator is a
                // comma.
                culture = CultureInfo.InvariantCulture;
            }

            // Format is "[fontname], [size], [<style>, [<style>]]"
            string name = string.Empty;
            // These defaults are overwritten below, because the size and unit fields are always
            // parsed.
            float size = 8.25f;
            FontStyle fontStyle = FontStyle.Regular;
            GraphicsUnit u = GraphicsUnit.Point;

            // Only the first character of the culture's list separator is used for splitting.
            // Example: "Arial, 10pt, style=Bold" splits into "Arial", " 10pt", " style=Bold".
            string[] arr = s.Split(culture.TextInfo.ListSeparator[0]);

            name = arr[0].Trim();
            arr[1] = arr[1].Trim();
            int unitEnd = 0;   
            // It is assumed that the size is being followed by a
            // unit. This unit will not begin with a digit nor a
            // decimal point nor a minus sign.
            while (unitEnd < arr[1].Length)
            {
                // Stops at the first letter, so the digits, sign and decimal point before it form
                // the size. Example: "10.5pt" gives sizeStr "10.5" and unitStr "pt".
                if (Char.IsLetter(arr[1][unitEnd]))
                {
                    break;
                }
                else
                {
                    unitEnd++;
                }
            }

            string sizeStr = arr[1].Substring(0, unitEnd);
            string unitStr = arr[1].Substring(unitEnd);

            // now we can convert the size string into a number
            size = (float)TypeDescriptor.GetConverter(typeof(float)).ConvertFromString(
                context, culture, sizeStr);
            // and the unit string into enum
            u = UnitMapping.GetUnit(unitStr);


            // Now is there a style?
            int styleIndex = s.IndexOf("style=");
            if (styleIndex >= 0)
            {
                foreach (string v in s.Substring(styleIndex + 6).Trim().Split(culture.TextInfo.ListSeparator[0]))
                {
                    // Matching is case-insensitive, so "bold" and "Bold" both work; an unknown
                    // style name throws.
                    fontStyle |= (FontStyle)Enum.Parse(typeof(FontStyle), v, true);
                }
            }
            return CreateFont(embeddedFonts, name, size, fontStyle, u);
        }
        #endregion

        #endregion

        #region Public methods

        #region Add methods
        /// <summary>
        /// Adds an embedded font to the collection.
        /// </summary>
        /// <param name="embeddedFont">Embedded font to add.</param>
        /// <returns>Index of the added font.</returns>
        public int Add(
            EmbeddedFont embeddedFont)
        {
            // Throws if an entry with the same name, charset, bold and italic is already present.
            CheckFontExists(embeddedFont.FontName, embeddedFont.CharSet,
                embeddedFont.Bold, embeddedFont.Italic);
            return InnerList.Add(embeddedFont);           
        }

        /// <summary>
        /// Add a font to collection.
        /// </summary>
        /// <param name="font">Font to add.</param>
        /// <returns>Index of the added font.</returns>
        public int Add(Font font)
        {
            // Bold and italic are resolved through FontSubSet, so the duplicate check uses the
            // core face flags rather than the requested style flags.
            FontSubSet fd = FontSubSet.GetFontSubSet(font.OriginalFontName, font.Bold, font.Italic);            
            CheckFontExists(font.Name, font.GdiCharSet,
                fd.CoreFontBold, fd.CoreFontItalic);            
            return InnerList.Add(new EmbeddedFont(font));            
        }
        #endregion

        /// <summary>
        /// Removes the specified font from the <see cref="C1.FenleVel.EmbeddedFontCollection"/> .
        /// </summary>
        /// <param name="embeddedFont">The <see cref="EmbeddedFont"/> to remove from the <see cref="C1.FenleVel.EmbeddedFontCollection"/> .</param>
        public void Remove(EmbeddedFont embeddedFont)
        {
            InnerList.Remove(embeddedFont);
        }

        public int IndexOf(EmbeddedFont embeddedFont)
        {
            return InnerList.IndexOf(embeddedFont);
        }
        
        #region FindFont, FindBestMatch methods
        /// <summary>
        /// Try to find font which member fields 
        /// FontName, CharSet, Bold, Italic
        /// are the same as the specified font parameters.
        /// </summary>
        /// <param name="name">Font name.</param>
        /// <param name="charSet">Char set of the font.</param>
        /// <param name="bold">Specify true to make font bold.</param>
        /// <param name="italic">Specify true to make font italic.</param>
        /// <returns>Font if found.</returns>
        public EmbeddedFont FindFont(
            string name, int charSet, 
            bool bold, bool italic)
        {
            return FindFontInCollection(this, name, charSet, bold, italic);
        }

        /// <summary>
        /// Find font by font family, font style and char set.
        /// </summary>
        /// <param name="name">Font family name.</param>
        /// <param name="charSet">Char set of the font.</param>
        /// <param name="fontStyle">Style of the font</param>
        /// <returns>Font if found.</returns>
        public EmbeddedFont FindFont(string name, int charSet, FontStyle fontStyle)
        {
            // Only the Bold and Italic bits are matched; Underline and Strikeout do not affect the
            // lookup.
            bool isItalic = (fontStyle & FontStyle.Italic) != 0;
            bool isBold = (fontStyle & FontStyle.Bold) != 0;
            return FindFont(name, charSet, isBold, isItalic);
        }

        /// <summary>
        /// Find the best match for the specified 
        /// font name, char set and font style.
        /// </summary>
        /// <param name="name">Font name.</param>
        /// <param name="charSet">Char set of the font.</param>
        /// <param name="fontStyle">Style of the font.</param>
        /// <returns>Embedded font if found.</returns>
        public EmbeddedFont FindBestMatch(
            string name, int charSet, 
            FontStyle fontStyle)
        {
            // Same bit extraction as FindFont, but the result goes through the bold-then-regular
            // fallback.
            bool isItalic = (fontStyle & FontStyle.Italic) != 0;
            bool isBold = (fontStyle & FontStyle.Bold) != 0;
            return FindBestFontInCollection(this, name, charSet, isBold, isItalic);
        }
        #endregion

        #region BuildFont
        /// <summary>
        /// Converts the specified string representation of a font to its <see cref="System.Drawing.Font"/> equivalent.
        /// </summary>
        /// <param name="s">String representation of the font.</param>
        /// <param name="context">Type descriptor context.</param>
        /// <param name="culture">Culture used to parse the string.</param>
        /// <returns>The created font, or null if the string is empty.</returns>
        public Font BuildFont(string s, ITypeDescriptorContext context, CultureInfo culture)
        {
            // Returns null for null or blank input; a malformed string throws from parsing.
            return ParseFontString(this, s, context, culture);
        }
        #endregion

        #endregion
        
        #region indexator
        /// <summary>
        /// Gets embedded font by index.
        /// </summary>
        public EmbeddedFont this[int index]
        {
            get
            {
                return (EmbeddedFont)this.InnerList[index];
            }
        }
        #endregion

        #region UnitMapping
        /// <summary>
        /// Maps unit suffixes in font strings to GraphicsUnit values; the lookup is a linear scan
        /// in table order.
        /// </summary>
        private class UnitMapping
        {
            public string UnitName;
            public GraphicsUnit Unit;

            public UnitMapping(string unitName, GraphicsUnit unit)
            {
                UnitName = unitName;
                Unit = unit;
            }

            public static GraphicsUnit GetUnit(string unitName)
            {
                foreach (UnitMapping mapping in Mappings)
                {
                    if (mapping.UnitName == unitName)
                    {
                        return mapping.Unit;
                    }
                }
                throw new Exception(string.Format("Unknown units of font: [{0}].", unitName));
            }

            /// <summary>
            /// The names here are the only accepted suffixes, such as "pt" in "10pt".
            /// </summary>
            public static UnitMapping[] Mappings = new UnitMapping[]
            {
                new UnitMapping("world", GraphicsUnit.World),
                new UnitMapping("display", GraphicsUnit.Display),
                new UnitMapping("px", GraphicsUnit.Pixel),
                new UnitMapping("pt", GraphicsUnit.Point),
                new UnitMapping("in", GraphicsUnit.Inch),
                new UnitMapping("doc", GraphicsUnit.Document),
                new UnitMapping("mm", GraphicsUnit.Millimeter),
            };
        }
        #endregion
    }
}
