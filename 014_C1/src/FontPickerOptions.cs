using System.Collections.Generic;
using System.Drawing;
using C1.Framework;

/// <summary>
/// What the font drop-down lists: one item per font, with the styles and icons of the rows.
/// </summary>
internal class FontPickerOptions
{
   public List<FontPickerItemData> Items { get; } = new List<FontPickerItemData>();

   /// <summary>
   /// Style of a row's icon and name.
   /// </summary>
   public Style ItemStyle { get; set; } = new Style();

   /// <summary>
   /// Style of a row's category label.
   /// </summary>
   public Style CategoryStyle { get; set; } = new Style();

   /// <summary>
   /// Icon of Normal rows (none: a blank icon area).
   /// </summary>
   public C1Icon NormalIcon { get; set; }

   /// <summary>
   /// Icon of the other rows.
   /// </summary>
   public C1Icon OtherIcon { get; set; }

   /// <summary>
   /// Side of a row's icon, which is also the row's height without padding.
   /// </summary>
   public int IconSize { get; set; }

   /// <summary>
   /// One font of the list: its name, the font its name is drawn in, and an optional category label.
   /// </summary>
   internal class FontPickerItemData
   {
      public string Name { get; set; }
      public Font Font { get; set; }
      public ItemKind Kind { get; set; }
      public bool HasCategory { get; set; }
      public Font CategoryFont { get; set; }
      public int CategoryMargin { get; set; }
   }
}

/// <summary>
/// Kind of a font item: Normal rows show FontPickerOptions.NormalIcon, others OtherIcon.
/// </summary>
internal enum ItemKind
{
   Normal,
   Other,
}
