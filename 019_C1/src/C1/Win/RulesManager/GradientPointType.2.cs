namespace C1.Win.RulesManager
{
    using System.Xml.Serialization;

    /// <summary>
    /// Supported gradient color point types.
    /// </summary>
    public enum GradientPointType
    {
        /// <summary>
        /// Indicates that no optional argument was
        /// passed. 
        /// </summary>
        NotSelected,

        /// <summary>
        /// Indicates that the value of the cell is used as a minimum value.
        /// </summary>
        MinValue,

        /// <summary>
        /// Indicates that the value of the cell is used as a maximum value.
        /// </summary>
        MaxValue,

        /// <summary>
        /// Indicates that value specified in GradientPoint.Value is used.
        /// </summary>
        Numeric,

        /// <summary>
        /// Indicates that value should be calculated by percentage.
        /// </summary>
        Percent
    }
}
