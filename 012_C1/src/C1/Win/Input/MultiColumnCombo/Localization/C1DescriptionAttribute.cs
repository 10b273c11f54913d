#pragma warning disable 1591

using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using C1.Util.Localization;


namespace C1.Win.Input.MultiColumnCombo.Localization
{
    /// <summary>
    /// Specifies a localizable description of a property or event.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1DescriptionAttribute"/> class by using localizable description key and description text.
        /// </summary>
        /// <param name="key">A string representing the key used to retrieve a localized description.</param>
        /// <param name="description">A string representing the unlocalized description</param>
        public C1DescriptionAttribute(string key, string description)
            : base(typeof(C1.Win.Input.MultiColumnCombo.Localization.DesignStrings), key, description)
        {
        }
    }
}
