namespace C1.Win.RulesManager
{
    /// <summary>
    /// Represents predefined icon sets.
    /// </summary>
    public enum IconListKey
    {
        /// <summary>
        /// Defines no icon needed.
        /// </summary>
        None = 0, 

        /// <summary>
        /// Indicates the usage of triangle icon set.
        /// </summary>
        Triangle = 1, 

        /// <summary>
        /// Indicates the usage of arrow3 icon set.
        /// </summary>
        Arrow3 = 2, 

        /// <summary>
        /// Indicates the usage of arrow4 icon set.
        /// </summary>
        Arrow4 = 3, 

        /// <summary>
        /// Indicates the usage of arrow5 icon set.
        /// </summary>
        Arrow5 = 4, 

        /// <summary>
        /// Indicates the usage of traffic light icon set.
        /// </summary>
        TrafficLight = 5, 

        /// <summary>
        /// Indicates the usage of rimmed traffic light icon set.
        /// </summary>
        RimmedTrafficLight = 6, 

        /// <summary>
        /// Indicates the usage of sign icon set.
        /// </summary>
        Sign = 7, 

        /// <summary>
        /// Indicates the usage of symbol icon set.
        /// </summary>
        Symbol = 8, 

        /// <summary>
        /// Indicates the usage of uncircled symbol icon set.
        /// </summary>
        UncircledSymbol = 9, 

        /// <summary>
        /// Indicates the usage of flag icon set.
        /// </summary>
        Flag = 10,

        /// <summary>
        /// Indicates the usage of star icon set.
        /// </summary>
        Star = 11,

        /// <summary>
        /// Indicates the usage of quarter icon set.
        /// </summary>
        Quarter = 12,

        /// <summary>
        /// Indicates the usage of box icon set.
        /// </summary>
        Box = 13,

        /// <summary>
        /// Indicates the usage of rating icon set.
        /// </summary>
        Rating = 14
    }
}
