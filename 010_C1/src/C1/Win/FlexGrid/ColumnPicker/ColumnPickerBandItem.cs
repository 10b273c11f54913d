namespace C1.Win.FlexGrid.ColumnPicker
{
    /// <summary>
    /// Represents a custom item inside the <see cref="ColumnPickerListBox"/>.
    /// </summary>
    public class ColumnPickerBandItem : ColumnPickerItemBase
    {
        /// <summary>
        /// Gets the <see cref="C1.Win.FlexGrid.IBand"/> that is attached to this item.
        /// </summary>
        public IBand Band { get; }

        /// <summary>
        /// Initializes the <see cref="ColumnPickerBandItem"/> class type.
        /// </summary>
        /// <param name="band">The <see cref="C1.Win.FlexGrid.IBand"/>.</param>
        public ColumnPickerBandItem(IBand band)
        {
            // The band is stored as given; a null band is not rejected.
            this.Band = band;
        }
    }
}
