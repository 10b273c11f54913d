/*
 * Type converter that lets an object expand in a property grid. Its sub-properties keep the order
 * TypeDescriptor reports instead of being sorted alphabetically, and the object itself is shown by
 * its short type name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace C1.Win.FlexViewer
{
	/// <summary>
	/// Extends TypeConverter to take control of the order type member properties appear in the Properties window.
	/// </summary>
    internal class UnsortedExpandableConverter : TypeConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection oldprops = TypeDescriptor.GetProperties(value, attributes);

            // force properties to be unsorted
            int count = oldprops.Count;
            string[] names = new string[count];

            for (int i = 0; i < count; i++)
            {
                names[i] = oldprops[i].Name;
            }

            // Sort(names) puts the named properties first, in the order given. Listing every
            // property in its current order therefore fixes that order explicitly.
            return oldprops.Sort(names);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true tells the grid that GetProperties can be called, which makes the
            // object expandable.
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType.Equals(typeof(string)) && value != null)
            {
                string fullName = value.GetType().ToString();
                // As in the generic converter, "A.B.Font" gives "Font", and a name without a dot
                // is kept whole.
                return fullName.Substring(fullName.LastIndexOf('.') + 1);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
