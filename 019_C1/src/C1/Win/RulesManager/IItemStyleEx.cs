namespace C1.Win.RulesManager
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using C1.Win.CoditionalFormatting;
    /// <summary>
    /// Represents an extended visual style that is applied to an item.
    /// </summary>
    public interface IItemStyleEx : IItemStyle, INotifyPropertyChanged, ICloneable, IXmlSerializable
    {
        /// <summary>
        /// Gets or sets a color <see cref="GradientSettings"/> of the style.
        /// </summary>
        /// <value>
        /// Gradient whose color the style is using. The value can be <c>null</c>.
        /// <para>In the latter case the gradient will not be used.</para>
        /// <para>The property can be set explicitly (e.g. not to be <c>null</c>) when a specified
        /// value does not match to the current set mode. In such a case the mode is ignored for
        /// the first time.</para>
        /// </value>
        GradientSettings Gradient {get; set;}
    }
}
