/*
 * Stores typed settings as text inside child elements of an XML node and reads them back. Each
 * setter goes through SetValue, which reuses the first child of that name or appends one with
 * AddNode, so setting a value twice overwrites it instead of adding a duplicate. Each getter reads
 * the text through GetValue and parses it with TryParse in a format that matches its setter.
 * XmlDocumentToFormattedString renders a whole document as indented text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace IxriTo.Utils
{
    /// <summary>
    /// Values are kept as child elements named after the value. Getters return the default when
    /// the node or the value is missing or can't be read; everything is culture-invariant.
    /// </summary>
    public static class XmlUtils
    {
        private static string GetValue(XmlNode node, string name)
        {
            // An element that exists but is empty gives "" here, so GetString returns "" and not
            // def, while the number getters fall back to def.
            return node?[name]?.InnerText;
        }

        private static void SetValue(XmlNode node, string name, string value)
        {
            XmlNode element = node[name] ?? AddNode(node, name);
            // A null value is written as an empty element, which GetString later reads back as "".
            element.InnerText = value ?? "";
        }

        public static XmlNode AddNode(this XmlNode node, string name)
        {
            // An XmlDocument has no OwnerDocument, so it creates the element itself; any other
            // node uses the document it belongs to.
            XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;
            return node.AppendChild(doc.CreateElement(name));
        }

        public static string GetString(this XmlNode node, string name, string def)
        {
            return GetValue(node, name) ?? def;
        }

        public static void SetString(this XmlNode node, string name, string value)
        {
            SetValue(node, name, value);
        }

        public static int GetInt(this XmlNode node, string name, int def)
        {
            return int.TryParse(GetValue(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : def;
        }

        public static void SetInt(this XmlNode node, string name, int value)
        {
            SetValue(node, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static long GetInt64(this XmlNode node, string name, long def)
        {
            return long.TryParse(GetValue(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : def;
        }

        public static void SetInt64(this XmlNode node, string name, long value)
        {
            SetValue(node, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static double GetDouble(this XmlNode node, string name, double def)
        {
            return double.TryParse(GetValue(node, name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : def;
        }

        public static void SetDouble(this XmlNode node, string name, double value)
        {
            // "R" writes enough digits that GetDouble reads back exactly the same double, e.g. 0.1
            // stays 0.1.
            SetValue(node, name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static bool GetBool(this XmlNode node, string name, bool def)
        {
            return bool.TryParse(GetValue(node, name), out bool value) ? value : def;
        }

        public static void SetBool(this XmlNode node, string name, bool value)
        {
            // bool.TryParse ignores case, so a hand-edited "True" also reads back.
            SetValue(node, name, value ? "true" : "false");
        }

        public static DateTime GetDate(this XmlNode node, string name, DateTime def)
        {
            return DateTime.TryParse(GetValue(node, name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : def;
        }

        public static void SetDate(this XmlNode node, string name, DateTime value)
        {
            // "o" records the DateTime's Kind, which GetDate's RoundtripKind restores.
            SetValue(node, name, value.ToString("o", CultureInfo.InvariantCulture));
        }

        public static string XmlDocumentToFormattedString(XmlDocument doc)
        {
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlTextWriter writer = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented })
                {
                    doc.WriteTo(writer);
                }
                // Read only after the inner using has disposed the writer, which flushes what it
                // buffered.
                return stringWriter.ToString();
            }
        }
    }
}
