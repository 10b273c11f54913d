using System;
using C1.Win.TrueDBGrid;

// Facade over cell result for return out of render cell. Provides CellStyleFlag
internal class CellStyleOverride
{
    public CellStyleFlag Flags;
    public Style CellStyle;
    public bool IsOverride;
    public bool IsInherited;

    /// <summary>
    /// hotSpot is stored as IsOverride and isMainCell as IsInherited.
    /// </summary>
    public CellStyleOverride(CellStyleFlag cellStyleFlag, Style style, bool hotSpot, bool isMainCell = false)
    {
        Flags = cellStyleFlag;
        CellStyle = style;
        IsOverride = hotSpot;
        IsInherited = isMainCell;
    }
}
