// Default glyphs of the grid (current, editing and new row, expand and collapse, expression editor),
// drawn here because the part ships no image resources.
using System.Drawing;
using C1.Win.TrueDBGrid;

/// <summary>
/// Each glyph is a 12 by 12 bitmap drawn once, black and gray strokes on a transparent background,
/// and handed to the glyph set as its default.
/// </summary>
internal static class GridGlyphImages
{
    internal static void Load(GridGlyphs glyphs)
    {
        glyphs.SetDefaultGlyph(GlyphType.CurrentRow, Draw(g => g.FillPolygon(Brushes.Black, new[] { new Point(3, 1), new Point(8, 6), new Point(3, 11) })));
        glyphs.SetDefaultGlyph(GlyphType.EditingRow, Draw(g =>
        {
            g.DrawLine(Pens.Black, 2, 10, 9, 3);
            g.DrawLine(Pens.Black, 3, 10, 10, 3);
            g.DrawLine(Pens.Black, 1, 11, 3, 11);
        }));
        glyphs.SetDefaultGlyph(GlyphType.AddNewRow, Draw(g =>
        {
            g.DrawLine(Pens.Black, 6, 2, 6, 10);
            g.DrawLine(Pens.Black, 2, 4, 10, 8);
            g.DrawLine(Pens.Black, 2, 8, 10, 4);
        }));
        // Collapsed and Expanded share one box drawing; the plus argument alone decides whether
        // the vertical bar is added.
        glyphs.SetDefaultGlyph(GlyphType.Collapsed, Box(false));
        glyphs.SetDefaultGlyph(GlyphType.Expanded, Box(true));
        // The text is offset by -1 and -2 so that the string falls inside the 12-pixel square.
        glyphs.SetDefaultGlyph(GlyphType.ExpressionEditor, Draw(g => g.DrawString("fx", SystemFonts.DefaultFont, Brushes.Black, -1, -2)));
    }

    /// <summary>
    /// Draws a white 9 by 9 box with a horizontal bar across its middle. The vertical bar is added
    /// only when plus is true.
    /// </summary>
    private static Image Box(bool plus)
    {
        return Draw(g =>
        {
            g.FillRectangle(Brushes.White, 1, 1, 9, 9);
            g.DrawRectangle(Pens.Gray, 1, 1, 9, 9);
            g.DrawLine(Pens.Black, 3, 5, 8, 5);
            if (plus)
                g.DrawLine(Pens.Black, 5, 3, 5, 8);
        });
    }

    private delegate void Painter(Graphics g);

    /// <summary>
    /// The Graphics is disposed before returning; the Bitmap stays undisposed and passes to the
    /// caller.
    /// </summary>
    private static Image Draw(Painter paint)
    {
        Bitmap b = new Bitmap(12, 12);
        using (Graphics g = Graphics.FromImage(b))
            paint(g);
        return b;
    }
}
