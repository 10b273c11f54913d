// Stand-in for the print-document engine (C1.FenleVel): a font embedded in a document (its name,
// charset and style, and the font file's bytes when the document carries them) and the face of a
// family that provides a style. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace C1.FenleVel
{
    public class EmbeddedFont
    {
        [XmlAttribute("FontName")] string _fontName;
        [XmlAttribute("CharSet")] byte _charSet;
        [XmlAttribute("Bold")] bool _bold;
        [XmlAttribute("Italic")] bool _italic;
        [XmlElement("FontData")] byte[] _fontData;
        PrivateFontCollection _privateFonts;

        internal EmbeddedFont()
        {
        }

        /// <summary>The font's face, by name, charset and the style its family really has.</summary>
        public EmbeddedFont(Font font)
        {
            FontSubSet face = FontSubSet.GetFontSubSet(font.Name, font.Bold, font.Italic);
            _fontName = font.Name;
            _charSet = font.GdiCharSet;
            _bold = face.CoreFontBold;
            _italic = face.CoreFontItalic;
        }

        public string FontName { get { return _fontName; } }
        public byte CharSet { get { return _charSet; } }
        public bool Bold { get { return _bold; } }
        public bool Italic { get { return _italic; } }

        /// <summary>The font file's bytes, or null when the document does not carry them.</summary>
        public byte[] FontData
        {
            get { return _fontData; }
            set
            {
                _fontData = value;
                _privateFonts = null;
            }
        }

        /// <summary>The family made from <see cref="FontData"/>, or null without data.</summary>
        public FontFamily GetFontFamily()
        {
            if (_fontData == null || _fontData.Length == 0)
                return null;
            if (_privateFonts == null)
            {
                PrivateFontCollection pfc = new PrivateFontCollection();
                IntPtr mem = Marshal.AllocCoTaskMem(_fontData.Length);
                try
                {
                    Marshal.Copy(_fontData, 0, mem, _fontData.Length);
                    pfc.AddMemoryFont(mem, _fontData.Length);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(mem);
                }
                _privateFonts = pfc;
            }
            return _privateFonts.Families.Length > 0 ? _privateFonts.Families[0] : null;
        }
    }

    /// <summary>
    /// A face of a family: bold or italic are "core" when the family has that style itself rather
    /// than having it drawn from the regular face.
    /// </summary>
    public class FontSubSet
    {
        FontSubSet(string familyName, bool bold, bool italic)
        {
            FontFamilyName = familyName;
            CoreFontBold = bold;
            CoreFontItalic = italic;
        }

        public string FontFamilyName { get; private set; }
        public bool CoreFontBold { get; private set; }
        public bool CoreFontItalic { get; private set; }

        public static FontSubSet GetFontSubSet(string familyName, bool bold, bool italic)
        {
            bool coreBold = false, coreItalic = false;
            try
            {
                using (FontFamily family = new FontFamily(familyName))
                {
                    FontStyle style = (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0);
                    if (family.IsStyleAvailable(style))
                    {
                        coreBold = bold;
                        coreItalic = italic;
                    }
                    else
                    {
                        coreBold = bold && family.IsStyleAvailable(FontStyle.Bold);
                        coreItalic = italic && family.IsStyleAvailable(FontStyle.Italic);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Not an installed family: nothing is known about its faces.
            }
            return new FontSubSet(familyName, coreBold, coreItalic);
        }
    }
}
