/*
 * Maps integer indices to zoom factors along two straight segments that meet at factor 1.0, and
 * maps factors back to indices. The constructor puts the 1.0 point at one end if that end's factor
 * is exactly 1.0, or midway otherwise. It then derives a slope for each side, which ToFactor and
 * ToPosition use to interpolate.
 */
using System;

/// <summary>
/// Represents complete mapping of the zoom factors to the page indices.
/// </summary>
internal class PiecewiseLinearScale
{
    private double startFactor;    // factor at startIndex
    private double endFactor;      // factor at endIndex
    private int startIndex;
    private int endIndex;
    private double unitIndex;      // index where the factor equals 1.0
    private double lowerSlope;     // factor change per index below unitIndex
    private double upperSlope;     // factor change per index above unitIndex

    internal PiecewiseLinearScale(double startFactor, double endFactor, int startIndex, int endIndex)
    {
        this.startFactor = startFactor;
        this.endFactor = endFactor;
        this.startIndex = startIndex;
        this.endIndex = endIndex;

        if (startFactor == 1.0)
        {
            this.unitIndex = startIndex;
            this.upperSlope = (endFactor - 1.0) / (endIndex - startIndex);
            return;
        }
        if (endFactor == 1.0)
        {
            this.unitIndex = endIndex;
            this.lowerSlope = (1.0 - startFactor) / (endIndex - startIndex);
            return;
        }
        // Example: factors 0.1 to 5 over indices 0 to 10 give unitIndex 5, lowerSlope 0.18 and
        // upperSlope 0.8. So ToFactor(2) is 0.46, and ToPosition(3.4) is 10 + round(-2), which is
        // 8.
        this.unitIndex = startIndex + (endIndex - startIndex) / 2.0;
        this.lowerSlope = (1.0 - startFactor) / (this.unitIndex - startIndex);
        this.upperSlope = (endFactor - 1.0) / (endIndex - this.unitIndex);
    }

    public int ToPosition(double factor)
    {
        // Exactly 1.0 uses the lower segment only when there is no upper one, that is, when
        // endFactor was 1.0. That case returns endIndex.
        if (factor < 1.0 || (factor == 1.0 && this.upperSlope == 0.0))
        {
            return this.startIndex + ((int)Math.Round((factor - this.startFactor) / this.lowerSlope));
        }
        return this.endIndex + ((int)Math.Round((factor - this.endFactor) / this.upperSlope));
    }

    public double ToFactor(int index)
    {
        if (index < this.unitIndex)
            return this.startFactor + this.lowerSlope * (index - this.startIndex);
        if (index > this.unitIndex)
            return this.endFactor + this.upperSlope * (index - this.endIndex);
        return 1.0;
    }
}
