using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.Win.Map.Design
{
    /// <summary>Shows a map's coordinate system in the property grid by the name of its type.</summary>
    public class CoordinateSystemConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ICoordinateSystem)
                return value.GetType().Name;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
