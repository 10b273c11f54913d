/*
 * Two helpers for the banded grid. FlexGridState snapshots a grid's draw mode, merging modes and
 * fixed row and column counts, and Initialize writes them back onto a grid. Its shared Default
 * instance uses -1 counts so the fixed rows and columns are left as they are. IconCache builds one
 * path icon per BandState value up front and lazily creates renderers for them, cached per state
 * and glyph color, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

internal class FlexGridState : IBandInitializer
{
    private readonly C1.Win.FlexGrid.DrawModeEnum drawMode;
    private readonly C1.Win.FlexGrid.AllowMergingEnum allowMerging;
    private readonly C1.Win.FlexGrid.AllowMergingEnum allowMergingFixed;

    private readonly int rowFixed;
    private readonly int colFixed;

    /// <summary>
    /// Backs Default with owner draw, one fixed merging value for both modes, and -1 for both fixed
    /// counts, which Initialize treats as leave unchanged.
    /// </summary>
    private FlexGridState()
    {
        drawMode = C1.Win.FlexGrid.DrawModeEnum.OwnerDraw;
        allowMerging = (C1.Win.FlexGrid.AllowMergingEnum)9;
        allowMergingFixed = (C1.Win.FlexGrid.AllowMergingEnum)9;
        rowFixed = -1;
        colFixed = -1;
    }

    public FlexGridState(C1.Win.FlexGrid.C1FlexGrid flexGrid)
    {
        drawMode = flexGrid.DrawMode;
        allowMerging = flexGrid.AllowMerging;
        allowMergingFixed = flexGrid.AllowMergingFixed;
        rowFixed = flexGrid.Rows.Fixed;
        colFixed = flexGrid.Cols.Fixed;
    }

    public C1.Win.FlexGrid.DrawModeEnum DrawMode { get { return drawMode; } }
    public C1.Win.FlexGrid.AllowMergingEnum AllowMerging { get { return allowMerging; } }
    public C1.Win.FlexGrid.AllowMergingEnum AllowMergingFixed { get { return allowMergingFixed; } }

    public bool IsDirty { get; set; }

    public int FixedRows { get { return rowFixed; } }
    public int FixedCols { get { return colFixed; } }

    public void Initialize(C1.Win.FlexGrid.C1FlexGrid flexGrid)
    {
        if (flexGrid == null) return;
        // Changes are batched between BeginUpdate and EndUpdate so the grid is not repainted per
        // change. DrawMode is assigned unconditionally, while the merging modes are set only when
        // they differ.
        flexGrid.BeginUpdate();

        flexGrid.DrawMode = DrawMode;

        if (flexGrid.AllowMerging != AllowMerging)
            flexGrid.AllowMerging = AllowMerging;

        if (flexGrid.AllowMergingFixed != AllowMergingFixed)
            flexGrid.AllowMergingFixed = AllowMergingFixed;

        // Only non-negative counts are applied, so for example the Default instance's -1 skips
        // both assignments.
        if (FixedRows >= 0)
            flexGrid.Rows.Fixed = FixedRows;

        if (FixedCols >= 0)
            flexGrid.Cols.Fixed = FixedCols;

        flexGrid.EndUpdate();
    }

    public static FlexGridState Default
    {
        get { return emptySetting; }
    }

    /// <summary>
    /// Single shared instance, and Default returns the same object on every read.
    /// </summary>
    private static readonly FlexGridState emptySetting = new FlexGridState();
}

internal class IconCache : IDisposable
{
    private const int NormalDpi = 96;

    private IDictionary<BandState, Dictionary<Color, IconRenderer>> glyphCache = new Dictionary<BandState, Dictionary<Color, IconRenderer>>();
    private IDictionary<BandState, C1Icon> icons = new Dictionary<BandState, C1Icon>();
    /// <summary>
    /// Read only when a renderer is first created for a state and color, so renderers already
    /// cached keep the value they were made with.
    /// </summary>
    private int dpi = NormalDpi;

    private readonly Size imageSize = new Size(8, 8);

    public IconCache()
    {
        // Init icons.
        Enum.GetValues(typeof(BandState)).ForEachObject(
            (BandState glyph) => EnsureIcon(glyph)
        );
    }

    public int Dpi
    {
        get { return dpi; }
        set { dpi = value; }
    }

    public Size IconSize
    {
        get { return imageSize; }
    }

    public void EnsureIcon(BandState glyph)
    {
        // Already-built states return early, so repeated calls never reach Dictionary.Add with a
        // duplicate key.
        if (icons.ContainsKey(glyph)) return;

        // Build icon.
        string iconTemplate = null;
        switch (glyph)
        {
            case BandState.Visible:
                iconTemplate = C1IconTemplate.Minus;
                break;
            case BandState.Hidden:
                iconTemplate = C1IconTemplate.Plus;
                break;
            case BandState.Collapsed:
                iconTemplate = C1IconTemplate.Up;
                break;
            case BandState.Expanded:
                iconTemplate = C1IconTemplate.Down;
                break;
        }

        // A BandState with no case above gets no icon, and GetRendererFor then raises
        // KeyNotFoundException on icons[glyph].
        if (!string.IsNullOrEmpty(iconTemplate))
        {
            icons.Add(glyph, new C1PathIcon
            {
                Data = iconTemplate,
                Size = IconSize,
                AllowSmoothing = false
            });
        }
    }

    public System.Drawing.Image GetImage(BandState glyph, C1.Win.FlexGrid.CellStyle cellStyle)
    {
        IconRenderer renderer = GetRendererFor(glyph, cellStyle);
        if (renderer == null)
        {
            return null;
        }
        return renderer.GetImage();
    }


    private IconRenderer GetRendererFor(BandState glyph, C1.Win.FlexGrid.CellStyle cellStyle)
    {
        IDictionary<BandState, Dictionary<Color, IconRenderer>> cache = glyphCache;
        Dictionary<Color, IconRenderer> dic;
        IconRenderer renderer;

        // This is the cache key color: GrayText with no cell style, otherwise a lighter shade of
        // the style's ForeColor, so each distinct fore color gets its own renderer.
        Color glyphColor = cellStyle == null ? SystemColors.GrayText : System.Windows.Forms.ControlPaint.Light(cellStyle.ForeColor);

        if (cache.TryGetValue(glyph, out dic))
        {
            if (dic.TryGetValue(glyphColor, out renderer)) return renderer;
        }
        else
        {
            dic = new Dictionary<Color, IconRenderer>();
            cache.Add(glyph, dic);
        }

        // On a cache miss the renderer is built from the state's icon at the current Dpi, colored,
        // and stored under that color.
        renderer = IconRenderer.CreateRenderer(icons[glyph], Dpi);
        SetupRenderer(renderer, glyphColor);
        dic.Add(glyphColor, renderer);

        return renderer;
    }

    private void SetupRenderer(IconRenderer renderer, Color color)
    {
        if (renderer == null) return;

        renderer.Color = color;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only the renderers are disposed here, and with disposing false nothing is released.
        if (disposing)
        {
            // Dispose renderers.
            glyphCache.ForEach(
                (cache) =>
                {
                    cache.Value.ForEach(
                        renderer =>
                        {
                            renderer.Value.Dispose();
                        });
                }
            );

            glyphCache.Clear();
        }
    }
}
