// Stand-in for the print-document engine (C1.FenleVel): styles of render objects (font, colours,
// inherited from an ambient parent) and the interfaces of their owners. Compiled into
// C1.PrintDocument.8 (see README).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
    /// <summary>Something that has a style and hands style values down to what it contains.</summary>
    public interface IStyleOwner
    {
        object GetProp(int propId, IScriptContext sctx);
        object GetAmbientPropValue(int propId, IScriptContext sctx);
        object GetNonAmbientPropValue(int propId, IScriptContext sctx);
        bool HasStyle { get; }
        Style Style { get; }
        IStyleOwner AmbientParent { get; }
        Dictionary Dictionary { get; }
        EmbeddedFontCollection EmbeddedFonts { get; }
    }

    /// <summary>
    /// Font and colours of a render object. A value not set here comes from the ambient parent
    /// style, then from the document defaults.
    /// </summary>
    public class Style
    {
        internal static readonly Font DefaultFont = new Font("Arial", 10f);

        [XmlAttribute("Font")] Font _font;
        [XmlAttribute("TextColor"), DefaultValue(typeof(Color), "")] Color _textColor = Color.Empty;
        [XmlAttribute("BackColor"), DefaultValue(typeof(Color), "")] Color _backColor = Color.Empty;
        Style _ambientParent;
        object _owner;

        internal Style()
        {
        }

        /// <summary>Makes the style of <paramref name="owner"/>.</summary>
        public static Style Construct(object owner)
        {
            Style s = new Style();
            s._owner = owner;
            return s;
        }

        public object Owner { get { return _owner; } }

        public Style AmbientParent
        {
            get { return _ambientParent; }
            set { _ambientParent = value; }
        }

        public Font Font
        {
            get { return _font ?? (_ambientParent != null ? _ambientParent.Font : DefaultFont); }
            set { _font = value; }
        }

        public Color TextColor
        {
            get { return !_textColor.IsEmpty ? _textColor : (_ambientParent != null ? _ambientParent.TextColor : Color.Black); }
            set { _textColor = value; }
        }

        public Color BackColor
        {
            get { return !_backColor.IsEmpty ? _backColor : (_ambientParent != null ? _ambientParent.BackColor : Color.Empty); }
            set { _backColor = value; }
        }

        /// <summary>True when the style sets a value of its own.</summary>
        public bool ShouldSerialize()
        {
            return _font != null || !_textColor.IsEmpty || !_backColor.IsEmpty;
        }

        /// <summary>Copies the values this style sets itself, not the inherited ones.</summary>
        public void AssignNonInheritedFrom(Style source)
        {
            _font = source._font;
            _textColor = source._textColor;
            _backColor = source._backColor;
        }

        /// <summary>
        /// The style that applies to the vector (row or column) at <paramref name="index"/> of a
        /// table group, or null when this style sets nothing.
        /// </summary>
        public object GetStyles(int index, IScriptContext sctx)
        {
            return ShouldSerialize() ? this : null;
        }

        /// <summary>The value of this style where set, else that of <paramref name="cellStyle"/>.</summary>
        internal Style Over(Style cellStyle)
        {
            Style s = new Style();
            s._ambientParent = cellStyle;
            s.AssignNonInheritedFrom(this);
            return s;
        }
    }

    /// <summary>Named resources shared by the objects of one document.</summary>
    public class Dictionary : System.Collections.Generic.Dictionary<string, object>
    {
    }
}
