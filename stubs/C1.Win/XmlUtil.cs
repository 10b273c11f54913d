// Stand-in for C1.Win.XmlUtil: writes a value as an XML attribute unless it equals the default.
// Written from its callers (019).
using System.Globalization;
using System.Xml;

namespace C1.Win
{
    public static class XmlUtil
    {
        public static void Write(XmlWriter writer, string name, int value, int defaultValue)
        {
            if (value != defaultValue)
                writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
