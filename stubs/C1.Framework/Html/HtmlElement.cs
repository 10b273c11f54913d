// Stand-in for C1.Framework.Html: an element showing simple HTML (b, strong, i, em, u, font color/size,
// br, p, a) as runs of styled words that wrap at the element's width. A link is marked by a zero-size
// HyperlinkElement before (Start) and after its words. Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;

namespace C1.Framework.Html
{
    /// <summary>Marks the start (Start true, with HRef and Target) or the end of a link among the
    /// runs of an HtmlElement.</summary>
    public class HyperlinkElement : Element
    {
        public HyperlinkElement(bool start, string href, string target)
        {
            Start = start;
            HRef = href;
            Target = target;
            Width = 0;
            Height = 0;
        }

        public bool Start { get; set; }
        public string HRef { get; }
        public string Target { get; }
    }

    /// <summary>Shows HTML text: word runs that wrap at the width (or one line when auto-sized).</summary>
    public class HtmlElement : BasePanel
    {
        string _html;
        bool _connected;

        public HtmlElement(Style style, bool rightToLeft) : this(style, null, rightToLeft) { }

        public HtmlElement(Style style, string html, bool rightToLeft) : base(style)
        {
            RightToLeft = rightToLeft;
            Html = html;
        }

        /// <summary>True: the runs take the mouse (a click on a word reaches the link handling).</summary>
        public bool Connected
        {
            get => _connected;
            set
            {
                _connected = value;
                foreach (Element c in Children) if (c is TextElement) c.HitTestable = value;
            }
        }

        public string Html
        {
            get => _html;
            set
            {
                if (_html == value) return;
                _html = value;
                Build();
            }
        }

        sealed class Run : TextElement
        {
            public bool LineBreak;
            public bool SpaceAfter;
            public Run(Style s, string text) : base(s, text) { }

            // a connected run is under the mouse for its view's link handling; the presses, moves
            // and clicks go on to the element holding the text (020's appointments by their subject)
            Element Holder
            {
                get
                {
                    Element p = Parent?.Parent;
                    while (p != null && !p.HitTestable) p = p.Parent;
                    return p;
                }
            }

            public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) => Holder?.OnMouseDown(e);
            public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) => Holder?.OnMouseMove(e);
            public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) => Holder?.OnMouseUp(e);
            public override void OnClick(EventArgs e) { base.OnClick(e); Holder?.OnClick(e); }
            public override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); Holder?.OnDoubleClick(e); }
        }

        void Build()
        {
            Children.Clear();
            if (string.IsNullOrEmpty(_html)) { SetDirty(); return; }
            var bold = 0; var italic = 0; var underline = 0;
            var colors = new Stack<Color>();
            var sizes = new Stack<float>();
            string href = null;
            foreach (Match m in Regex.Matches(_html, "<(/?)([a-zA-Z]+)([^>]*)>|([^<]+)"))
            {
                if (m.Groups[4].Success)
                {
                    string text = WebUtility.HtmlDecode(m.Groups[4].Value.Replace("\r", "").Replace("\n", " "));
                    if (text.Length > 0 && char.IsWhiteSpace(text[0]) && Children.Count > 0 && Children[Children.Count - 1] is Run prev)
                        prev.SpaceAfter = true;
                    foreach (Match w in Regex.Matches(text, @"\S+\s*"))
                    {
                        var st = new Style();
                        st.InheritFrom(Style);
                        FontStyle fs = (bold > 0 ? FontStyle.Bold : 0) | (italic > 0 ? FontStyle.Italic : 0) | (underline > 0 || href != null ? FontStyle.Underline : 0);
                        var baseFont = Style.Font;
                        if (fs != FontStyle.Regular || sizes.Count > 0)
                            st.Font = new Font((baseFont ?? System.Windows.Forms.Control.DefaultFont).FontFamily,
                                sizes.Count > 0 ? sizes.Peek() : (baseFont ?? System.Windows.Forms.Control.DefaultFont).Size, fs);
                        if (colors.Count > 0) st.ForeColor = colors.Peek();
                        else if (href != null) st.ForeColor = Color.Blue;
                        st.WordWrap = false;
                        st.Padding = Thickness.Empty;
                        st.Margins = Thickness.Empty;
                        st.Border = Thickness.Empty;
                        st.BackColor = Color.Empty;
                        Children.Add(new Run(st, w.Value.TrimEnd()) { HitTestable = _connected, SpaceAfter = w.Value.Length > w.Value.TrimEnd().Length });
                    }
                    continue;
                }
                bool close = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                string attrs = m.Groups[3].Value;
                // Only b, strong, i, em, u, br, p, div, font and a change the output in this stub.
                // Any other tag, such as img or table, is dropped and only its inner text is kept,
                // and style attributes are ignored. The C1 HTML engine used by C1SuperTooltip also
                // lays out images and tables.
                switch (tag)
                {
                    case "b": case "strong": bold += close ? -1 : 1; break;
                    case "i": case "em": italic += close ? -1 : 1; break;
                    case "u": underline += close ? -1 : 1; break;
                    case "br": Children.Add(new Run(new Style(), "") { LineBreak = true }); break;
                    case "p": case "div": if (Children.Count > 0) Children.Add(new Run(new Style(), "") { LineBreak = true }); break;
                    case "font":
                        if (close)
                        {
                            if (colors.Count > 0) colors.Pop();
                            if (sizes.Count > 0) sizes.Pop();
                            break;
                        }
                        var c = Regex.Match(attrs, "color\\s*=\\s*[\"']?([#\\w]+)");
                        Color col = Color.Empty;
                        if (c.Success) try { col = ColorTranslator.FromHtml(c.Groups[1].Value); } catch (Exception) { }
                        colors.Push(col.IsEmpty && colors.Count > 0 ? colors.Peek() : col);
                        var sz = Regex.Match(attrs, "size\\s*=\\s*[\"']?(\\d+)");
                        if (sz.Success) sizes.Push(6 + 2 * int.Parse(sz.Groups[1].Value));
                        break;
                    case "a":
                        if (close)
                        {
                            if (href != null) Children.Add(new HyperlinkElement(false, href, null));
                            href = null;
                        }
                        else
                        {
                            var h = Regex.Match(attrs, "href\\s*=\\s*[\"']([^\"']*)[\"']");
                            var t = Regex.Match(attrs, "target\\s*=\\s*[\"']([^\"']*)[\"']");
                            href = h.Success ? h.Groups[1].Value : "";
                            Children.Add(new HyperlinkElement(true, href, t.Success ? t.Groups[1].Value : null));
                        }
                        break;
                }
            }
            SetDirty();
        }

        protected override void LayoutChildren(Graphics g)
        {
            Rectangle cb = ContentBounds;
            bool wrap = (!AutoWidth || _arranging) && cb.Width > 0;
            int x = 0, y = 0, lineH = 0, maxW = 0;
            var line = new List<Element>();
            var placed = new List<(Element e, int x, int y)>();
            int lineStart = 0;
            int space = System.Windows.Forms.TextRenderer.MeasureText(g, "a a", GetFont(this)).Width
                - System.Windows.Forms.TextRenderer.MeasureText(g, "aa", GetFont(this)).Width;
            void NewLine()
            {
                // bottom-align the runs of a line
                for (int i = lineStart; i < placed.Count; i++)
                {
                    var p = placed[i];
                    placed[i] = (p.e, p.x, p.y + lineH - p.e.Height);
                }
                lineStart = placed.Count;
                y += lineH;
                x = 0;
                lineH = 0;
            }
            foreach (Element c in Children)
            {
                if (c == null) continue;
                if (c.IsDirty) c.Layout(g);
                if (c is Run r && r.LineBreak)
                {
                    if (lineH == 0) lineH = Measure(g, "X").Height;
                    NewLine();
                    continue;
                }
                if (wrap && x > 0 && x + c.Width > cb.Width) NewLine();
                placed.Add((c, x, y));
                x += c.Width;
                maxW = Math.Max(maxW, x);
                if (c is Run sr && sr.SpaceAfter) x += space;
                lineH = Math.Max(lineH, c.Height);
            }
            NewLine();
            SizeToContent(g, false, new Size(maxW, y));
            cb = ContentBounds;
            bool rtl = RightToLeft;
            foreach (var (e, px, py) in placed)
                e.Location = new Point(rtl ? cb.Right - px - e.Width : cb.X + px, cb.Y + py);
        }

        protected override void AlignChildren(Graphics g) { }

        // words that do not fit its bounds (020's subject of a short appointment) are cut there
        internal override bool ClipsChildren => true;
    }
}
