// Stand-in for smaller C1.Framework pieces: ElementContainer (a plain container element),
// DropDownWindow (a borderless popup form with rounded corners), ImageTinter (recolours glyph images),
// ResourceLoader (embedded resources of an assembly) and Theme (a named collection of styles saved
// to and read from XML). Written from the parts' callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

namespace C1.Framework
{
    /// <summary>An element that holds other elements where they are placed.</summary>
    public class ElementContainer : Element
    {
        public ElementContainer() { }
        public ElementContainer(Style style) : base(style) { }
    }

    /// <summary>A borderless popup window; with Corners its region is rounded.</summary>
    public class DropDownWindow : Form
    {
        Corners _corners;

        public DropDownWindow()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ControlBox = false;
            MinimizeBox = MaximizeBox = false;
            KeyPreview = true;
        }

        public Corners Corners
        {
            get => _corners;
            set { _corners = value; UpdateRegion(); }
        }

        /// <summary>The view the drop-down shows its elements in (null: none).</summary>
        public XView HostControl { get; set; }

        /// <summary>True while the drop-down's owner moves the focus (its focus events are not acted on).</summary>
        public bool DontExecute { get; set; }

        /// <summary>True while the user resizes the drop-down.</summary>
        public bool SizingDrop { get; set; }

        /// <summary>Sets the window region to the rounded outline (no region without corners).</summary>
        public void UpdateRegion()
        {
            if (_corners.IsEmpty) { Region = null; return; }
            using (var path = DrawUtil.CreatePath(_corners, RightToLeft == RightToLeft.Yes, new Rectangle(Point.Empty, Size)))
                Region = new Region(path);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!_corners.IsEmpty && !SizingDrop) UpdateRegion();
        }

        protected override bool ShowWithoutActivation => true;
    }

    /// <summary>Recolours glyph images: every pixel takes the new colour and keeps its alpha.</summary>
    public class ImageTinter : IDisposable
    {
        readonly System.Collections.Generic.List<Image> _made = new System.Collections.Generic.List<Image>();

        /// <summary>An image embedded in the calling assembly (resource name ending with name), or null.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImageFromResource(string name) =>
            ResourceLoader.GetImage(Assembly.GetCallingAssembly(), name);

        /// <summary>A copy of the image in the colour (mirrored when rightToLeft); null for null.</summary>
        public Image SetColors(Image image, Color color, bool rightToLeft)
        {
            if (image == null) return null;
            var bmp = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bmp))
            using (var ia = new ImageAttributes())
            {
                ia.SetColorMatrix(new ColorMatrix(new[]
                {
                    new float[] { 0, 0, 0, 0, 0 }, new float[] { 0, 0, 0, 0, 0 }, new float[] { 0, 0, 0, 0, 0 },
                    new float[] { 0, 0, 0, color.A / 255f, 0 }, new float[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 },
                }));
                if (rightToLeft) { g.TranslateTransform(image.Width, 0); g.ScaleTransform(-1, 1); }
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
            }
            _made.Add(bmp);
            return bmp;
        }

        public void Dispose()
        {
            foreach (var i in _made) i.Dispose();
            _made.Clear();
        }
    }

    /// <summary>Reads resources embedded in an assembly (by the end of their manifest name).</summary>
    public static class ResourceLoader
    {
        public static Stream GetStream(Assembly assembly, string name)
        {
            if (assembly == null || string.IsNullOrEmpty(name)) return null;
            var s = assembly.GetManifestResourceStream(name);
            if (s != null) return s;
            string full = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase) || n.Equals(name, StringComparison.OrdinalIgnoreCase));
            return full == null ? null : assembly.GetManifestResourceStream(full);
        }

        /// <summary>The embedded image of that name, or null when the assembly has none.</summary>
        public static Image GetImage(Assembly assembly, string name)
        {
            using (var s = GetStream(assembly, name))
            {
                if (s == null) return null;
                using (var img = Image.FromStream(s)) return new Bitmap(img);
            }
        }
    }

    /// <summary>A named set of styles keyed by style name, saved as XML with images in base64.</summary>
    public class Theme : KeyedCollection<string, Style>
    {
        public string Name { get; set; }

        /// <summary>The kind of component the theme is for (written to the XML).</summary>
        protected virtual string ComponentType => GetType().Name;

        protected override string GetKeyForItem(Style item) => item.Name ?? "";

        /// <summary>Extra data of a derived theme, read from its XML node.</summary>
        protected virtual void ReadCustomData(XmlNode node) { }

        /// <summary>Extra data of a derived theme, written inside the theme element.</summary>
        protected virtual void WriteCustomData(XmlWriter writer) { }

        protected Image LoadImage(XmlNode node)
        {
            if (node == null || string.IsNullOrEmpty(node.InnerText)) return null;
            try
            {
                using (var ms = new MemoryStream(Convert.FromBase64String(node.InnerText.Trim())))
                using (var img = Image.FromStream(ms))
                    return new Bitmap(img);
            }
            catch (FormatException) { return null; }
            catch (ArgumentException) { return null; }
        }

        protected void SaveImage(XmlWriter writer, string name, Image image)
        {
            if (image == null) return;
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                writer.WriteElementString(name, Convert.ToBase64String(ms.ToArray()));
            }
        }

        static readonly string[] Saved =
        {
            "BackColor", "BackColor2", "ForeColor", "BorderColor", "Font", "Border", "Margins", "Padding", "Corners",
            "HorizontalAlignment", "VerticalAlignment", "WordWrap", "GradientMode", "TextDirection", "Format", "Indent", "ChildSpacing",
        };

        static string ToText(object v)
        {
            switch (v)
            {
                case Color c: return ColorTranslator.ToHtml(c) + (c.A < 255 && !c.IsEmpty ? "," + c.A : "");
                case Font f: return new FontConverter().ConvertToInvariantString(f);
                case Thickness t: return $"{t.Left},{t.Top},{t.Right},{t.Bottom}";
                case Corners k: return $"{k.LeftTop},{k.RightTop},{k.LeftBottom},{k.RightBottom}";
                case Size s: return $"{s.Width},{s.Height}";
                case IFormattable fm: return fm.ToString(null, CultureInfo.InvariantCulture);
                default: return v?.ToString();
            }
        }

        static object FromText(Type t, string s)
        {
            int[] Ints() => s.Split(',').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (t == typeof(Color))
            {
                var parts = s.Split(',');
                var c = ColorTranslator.FromHtml(parts[0]);
                return parts.Length > 1 ? Color.FromArgb(int.Parse(parts[1], CultureInfo.InvariantCulture), c) : c;
            }
            if (t == typeof(Font)) return new FontConverter().ConvertFromInvariantString(s);
            if (t == typeof(Thickness)) { var a = Ints(); return new Thickness(a[0], a[1], a[2], a[3]); }
            if (t == typeof(Corners)) { var a = Ints(); return new Corners(a[0], a[1], a[2], a[3]); }
            if (t == typeof(Size)) { var a = Ints(); return new Size(a[0], a[1]); }
            if (t.IsEnum) return Enum.Parse(t, s);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static void WriteStyle(XmlWriter w, string element, Style s)
        {
            w.WriteStartElement(element);
            if (s.Name != null) w.WriteAttributeString("Name", s.Name);
            foreach (var p in Saved)
            {
                if (!s.HasOwnValue(p)) continue;
                var v = typeof(Style).GetProperty(p).GetValue(s);
                if (v != null) w.WriteElementString(p, ToText(v));
            }
            if (s.HotOrNull != null) WriteStyle(w, "Hot", s.HotOrNull);
            if (s.PressedOrNull != null) WriteStyle(w, "Pressed", s.PressedOrNull);
            if (s.HotPressedOrNull != null) WriteStyle(w, "HotPressed", s.HotPressedOrNull);
            if (s.DisabledOrNull != null) WriteStyle(w, "Disabled", s.DisabledOrNull);
            w.WriteEndElement();
        }

        static void ReadStyle(XmlNode node, Style s)
        {
            foreach (XmlNode c in node.ChildNodes)
            {
                if (c.NodeType != XmlNodeType.Element) continue;
                switch (c.Name)
                {
                    case "Hot": ReadStyle(c, s.Hot); continue;
                    case "Pressed": ReadStyle(c, s.Pressed); continue;
                    case "HotPressed": ReadStyle(c, s.HotPressed); continue;
                    case "Disabled": ReadStyle(c, s.Disabled); continue;
                }
                if (Array.IndexOf(Saved, c.Name) < 0) continue;
                var p = typeof(Style).GetProperty(c.Name);
                try { p.SetValue(s, FromText(p.PropertyType, c.InnerText)); }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException) { }
            }
        }

        /// <summary>Writes the theme: its name, component type, styles and custom data.</summary>
        public void WriteXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Theme");
            if (Name != null) writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("ComponentType", ComponentType);
            foreach (Style s in Items) WriteStyle(writer, "Style", s);
            writer.WriteStartElement("CustomData");
            WriteCustomData(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>Reads a theme written by WriteXml: named styles are updated (or added).</summary>
        public void ReadXml(XmlTextReader reader)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(reader);
            var root = doc.DocumentElement;
            if (root == null) return;
            var n = root.Attributes["Name"];
            if (n != null) Name = n.Value;
            foreach (XmlNode c in root.ChildNodes)
            {
                if (c.Name == "Style")
                {
                    string name = c.Attributes?["Name"]?.Value ?? "";
                    Style s;
                    if (Contains(name)) s = this[name];
                    else { s = new Style(name); Add(s); }
                    ReadStyle(c, s);
                }
                else if (c.Name == "CustomData")
                    ReadCustomData(c);
            }
        }
    }
}
