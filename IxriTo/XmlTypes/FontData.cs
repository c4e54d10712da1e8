/*
 * A font description (name, style, size and colour) that can be copied and stored in an XML node.
 * Style is written as the word Bold, Italic or Regular through FontStyleToStr and parsed back by
 * StrToFontStyle, so the stored text and the enum stay paired.
 */
using IxriTo.Enums;
using IxriTo.Utils;
using System;
using System.Text;
using System.Xml;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class FontData
    {
        public string Name { get; set; }

        public FontStyleType Style { get; set; }

        public double Size { get; set; }

        public string Color { get; set; }

        public FontData()
        {
            // A new instance starts with an empty name, Normal style, size 24 and Black.
            Name = "";
            Style = FontStyleType.Normal;
            Size = 24;
            Color = "Black";
        }

        public FontData Copy()
        {
            // All four values are strings, an enum or a double, so the copy shares no mutable
            // state with the original.
            return new FontData()
            {
                Name = this.Name,
                Style = this.Style,
                Size = this.Size,
                Color = this.Color
            };
        }

        /// <summary>
        /// A missing colour becomes White here, while a new instance defaults to Black.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            this.Name = XmlUtils.GetString(node, "Name", "");
            this.Style = StrToFontStyle(XmlUtils.GetString(node, "Style", ""));
            this.Size = XmlUtils.GetDouble(node, "Size", 24);
            this.Color = XmlUtils.GetString(node, "Color", "White");
        }

        public void ToXml(XmlNode node)
        {
            XmlUtils.SetString(node, "Name", Name);
            XmlUtils.SetString(node, "Style", FontStyleToStr(Style));
            XmlUtils.SetDouble(node, "Size", Size);
            XmlUtils.SetString(node, "Color", Color);
        }


        /// <summary>
        /// Normal is stored as "Regular". Any other enum value becomes an empty string, which
        /// StrToFontStyle reads back as Normal.
        /// </summary>
        private string FontStyleToStr(FontStyleType style)
        {
            switch (style)
            {
                case FontStyleType.Bold: return "Bold";
                case FontStyleType.Italic: return "Italic";
                case FontStyleType.Normal: return "Regular";
            }
            return "";
        }

        /// <summary>
        /// Matching ignores case, and an empty or unknown value stays Normal: "bold" gives Bold,
        /// while "Oblique" gives Normal.
        /// </summary>
        private FontStyleType StrToFontStyle(string styleStr)
        {
            FontStyleType style = FontStyleType.Normal;
            if (string.Compare(styleStr, "Bold", StringComparison.OrdinalIgnoreCase) == 0)
                style = FontStyleType.Bold;

            if (string.Compare(styleStr, "Italic", StringComparison.OrdinalIgnoreCase) == 0)
                style = FontStyleType.Italic;

            if (string.Compare(styleStr, "Regular", StringComparison.OrdinalIgnoreCase) == 0)
                style = FontStyleType.Normal;

            return style;
        }

    }
}
