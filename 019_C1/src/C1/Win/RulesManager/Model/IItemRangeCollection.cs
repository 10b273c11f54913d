namespace C1.Win.RulesManager.Model
{
    using System.Collections.Generic;
    using C1.Win.CoditionalFormatting;

    /// <summary>
    /// Represents strongly typed item range collection.
    /// </summary>
    public interface IItemRangeCollection : IList<IItemRange>
    {
        /// <summary>
        /// Appends the item ranges specified in the <paramref name="ranges"/> to the collection.
        /// </summary>
        /// <param name="ranges">An enumerable collection of item ranges that should be added.</param>
        void AddRange(IEnumerable<IItemRange> ranges);
        /// <summary>
        /// Parses the text specified in the <paramref name="text"/> parameter and 
        /// sets the item range collection from the text.
        /// </summary>
        /// <param name="text">A text used to fill the collection.</param>
        /// <returns><c>true</c> if ranges are set successfully, otherwise returns <c>false</c>.</returns>
        bool SetRange(string text);
    }
}
