// Stand-in for C1.Win.XmlUtil: writes a value as an XML attribute unless it equals the default.
// Written from its callers (019).
// Also reads an attribute back, giving the default when it is absent (018).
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

        public static void Write(XmlWriter writer, string name, string value, string defaultValue)
        {
            if (value != defaultValue && value != null)
                writer.WriteAttributeString(name, value);
        }

        public static void Write(XmlWriter writer, string name, bool value, bool defaultValue)
        {
            if (value != defaultValue)
                writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }

        private static string Attribute(XmlNode node, string name)
        {
            return node?.Attributes?[name]?.Value;
        }

        public static string Read(XmlNode node, string name, string defaultValue)
        {
            return Attribute(node, name) ?? defaultValue;
        }

        public static int Read(XmlNode node, string name, int defaultValue)
        {
            string s = Attribute(node, name);
            return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture);
        }

        public static bool Read(XmlNode node, string name, bool defaultValue)
        {
            string s = Attribute(node, name);
            return s == null ? defaultValue : XmlConvert.ToBoolean(s);
        }
    }
}
