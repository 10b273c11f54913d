/*
 * Lets a double property show and accept a localized "(Auto)" text in a property grid, with
 * double.NaN standing for that automatic value. Parsing turns null, empty text and the "(Auto)"
 * text into NaN, and formatting turns NaN back into that text. Every other value goes to
 * DoubleConverter.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using C1.Win.Map.Localization;

using Win = C1.Win.Interop;

namespace C1.Win.Map.Design
{
    ///<description>Value editor for longitude/latitude coordinates</description>
    ///<exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AutoDoubleConverter : DoubleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value == null)
            {
                return Double.NaN;
            }
            else if(value is string)
            {
                string str = value as string;
                // This compares against the text read from DesignStrings at this moment, which is
                // the same text ConvertTo shows, so picking "(Auto)" in the grid parses back to
                // NaN.
                if (str == DesignStrings.AutoString)
                    return Double.NaN;
                if (!string.IsNullOrEmpty(str))
                    return base.ConvertFrom(context, culture, value);
                return Double.NaN;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only NaN bound for a string is replaced; NaN converted to any other type goes to
            // DoubleConverter.
            if (value is double && destinationType == typeof(string) && Double.IsNaN((double)value))
                return DesignStrings.AutoString;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
        {
            // NaN is the only standard value, and ConvertTo shows it as "(Auto)". Exclusivity is
            // not overridden, so other numbers can still be typed.
            return new TypeConverter.StandardValuesCollection(new double[]{ double.NaN });
        }
    }
}
