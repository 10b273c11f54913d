/*
 * Describes one PDF extended graphics state, made of a blend mode plus stroke and fill
 * transparency, and writes it to the document as an /ExtGState dictionary object. Opacity is
 * stored as a percentage clamped to 0–100, where 0 means no transparency. Equals and GetHashCode
 * compare only these three settings, so two states with the same settings count as equal.
 */
using System;
using System.Globalization;
using C1.Pdf;

internal class GraphicsState
{
    /// <summary>
    /// WriteObject sets this to the number the document assigns, and GraphicsStateCollection uses
    /// it when writing references.
    /// </summary>
    internal int ObjectNumber;
    /// <summary>
    /// Only active states are listed in the resource dictionary, and a new state starts active.
    /// </summary>
    internal bool IsActive;
    private BlendMode blending;
    private float strokeOpacity;
    private float fillOpacity;

    internal GraphicsState()
    {
        blending = BlendMode.Normal;
        strokeOpacity = 0f;
        fillOpacity = 0f;
        IsActive = true;
    }

    internal BlendMode Blending
    {
        get
        {
            return blending;
        }
        set
        {
            blending = value;
        }
    }

    internal float StrokeOpacity
    {
        get
        {
            return strokeOpacity;
        }
        set
        {
            // Clamped to 0–100, so 130 becomes 100 and -5 becomes 0.
            strokeOpacity = Math.Max(0f, Math.Min(100f, value));
        }
    }

    internal float FillOpacity
    {
        get
        {
            return fillOpacity;
        }
        set
        {
            fillOpacity = Math.Max(0f, Math.Min(100f, value));
        }
    }

    /// <summary>
    /// True when every setting still matches the constructor's values: Normal blending and zero for
    /// both opacities.
    /// </summary>
    internal bool IsDefault
    {
        get
        {
            if (blending != BlendMode.Normal)
            {
                return false;
            }
            if (strokeOpacity != 0f)
            {
                return false;
            }
            if (fillOpacity != 0f)
            {
                return false;
            }
            return true;
        }
    }

    public override int GetHashCode()
    {
        // Equal states give equal sums, which keeps this consistent with Equals, though different
        // states may still produce the same sum.
        return (int)Blending + (int)(100f * StrokeOpacity) + (int)(100f * FillOpacity);
    }

    public override bool Equals(object obj)
    {
        if (obj is GraphicsState)
        {
            GraphicsState other = (GraphicsState)obj;
            return other.Blending == Blending && other.StrokeOpacity == StrokeOpacity && other.FillOpacity == FillOpacity;
        }
        return false;
    }

    internal string BlendModeName(BlendMode mode)
    {
        switch (mode)
        {
            // Normal, and any value not listed below, maps to /Normal.
            default:
                return "Normal";
            case BlendMode.ColorBurn:
                return "ColorBurn";
            case BlendMode.ColorDodge:
                return "ColorDodge";
            case BlendMode.Darken:
                return "Darken";
            case BlendMode.Difference:
                return "Difference";
            case BlendMode.Exclusion:
                return "Exclusion";
            case BlendMode.HardLight:
                return "HardLight";
            case BlendMode.Lighten:
                return "Lighten";
            case BlendMode.Multiply:
                return "Multiply";
            case BlendMode.Overlay:
                return "Overlay";
            case BlendMode.Screen:
                return "Screen";
            case BlendMode.SoftLight:
                return "SoftLight";
        }
    }

    internal void WriteObject(C1PdfDocumentBase document)
    {
        ObjectNumber = document.BeginObj("Graphics state");
        document.BeginDict();
        document.AddDictEntry("Type", "/ExtGState");
        document.AddDictEntry("BM", $"/{BlendModeName(Blending)}");
        // The stored percentage becomes a PDF alpha: FillOpacity 25 gives (100-25)/100 = 0.75,
        // written as "0.75" with two decimals. A zero value is skipped unless the state is default
        // or the conformance level is non-zero, in which case it is written as 1.00.
        if (IsDefault || FillOpacity != 0f || document.ConformanceLevel != 0)
        {
            document.AddDictEntry("ca", ((100f - FillOpacity) / 100f).ToString("F", CultureInfo.InvariantCulture));
        }
        // The same rule applies to the stroke alpha, CA.
        if (IsDefault || StrokeOpacity != 0f || document.ConformanceLevel != 0)
        {
            document.AddDictEntry("CA", ((100f - StrokeOpacity) / 100f).ToString("F", CultureInfo.InvariantCulture));
        }
        document.EndDict();
        document.EndObj();
    }
}
