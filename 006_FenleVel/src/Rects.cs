/*
 * DoubleRange holds a Min/Max pair with linear interpolation, and ItemLayout pairs a
 * multi-document item with such a range.
 */
using C1.FenleVel;

internal struct DoubleRange
{
    public double Min;
    public double Max;

    public DoubleRange(double start, double end)
    {
        this.Min = start;
        this.Max = end;
    }

    /// <summary>
    /// Maps a fraction onto the range: Min 10, Max 20, pos 0.25 gives 12.5; values outside 0..1
    /// extrapolate.
    /// </summary>
    public double Interpolate(double pos)
    {
        return Min + (Max - Min) * pos;
    }

    public bool HasNaN
    {
        get
        {
            return double.IsNaN(Min) || double.IsNaN(Max);
        }
    }

    public double Length 
    { 
        get
        {
            return Max - Min; 
        }
    }

    public static readonly DoubleRange NaNRange = new DoubleRange(double.NaN, double.NaN);
    public static readonly DoubleRange UnitRange = new DoubleRange(0.0, 1.0);
}

internal class ItemLayout
{
    public C1MultiDocumentItem Document;
    public DoubleRange PageRange;

    public ItemLayout()
    {
    }
}
