/*
 * Shows an expandable object in a property grid by its short type name. Conversion to string
 * returns the text after the last dot of the runtime type name, and any other conversion goes to
 * ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;

namespace C1.Win.FlexViewer
{
    internal class GenericExpandableConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType.Equals(typeof(string)) && value != null)
            {
                string fullName = value.GetType().ToString();
                // Example: "A.B.Font" gives "Font". With no dot, LastIndexOf returns -1 and the
                // whole name is kept.
                return fullName.Substring(fullName.LastIndexOf('.') + 1);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
