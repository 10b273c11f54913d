namespace C1.Win.RulesManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using C1.Win.CoditionalFormatting;

    /// <summary>
    /// Defines an item range for which a conditional format is applied to..
    /// </summary>
    public interface IItemRange : IEquatable<IItemRange>, INotifyPropertyChanged, ICloneable, IXmlSerializable
    {
        /// <summary>
        /// Sets a range [firstItem, lastItem] for the given fields.
        /// </summary>
        /// <param name="firstItem">A first item number in the range. Zero based.</param>
        /// <param name="lastItem">A last item number in the range. Zero based.</param>
        /// <param name="fields">List of fields in the range.</param>
        void SetRange(int firstItem, int lastItem, params string[] fields);
        /// <summary>
        /// Gets a value indicating whether the range is applied for the specified
        /// <paramref name="item"/> and <paramref name="field"/>.
        /// </summary>
        /// <param name="item">A data item index to check. Zero based.</param>
        /// <param name="field">A field name.</param>
        /// <returns><c>true</c> if the range is applied to the selected <paramref name="item"/>
        /// and <paramref name="field"/>, otherwise returns <c>false</c>.</returns>
        bool IsInRange(int item, string field);        
    }
}
