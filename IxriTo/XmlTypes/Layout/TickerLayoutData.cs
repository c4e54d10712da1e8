/*
 * Holds ticker settings (visibility, position, type, speed, colors, separator, height and font)
 * and moves them to and from XML. ToFile writes a document whose root element is Ticker.
 */
using System;
using System.Xml;
using IxriTo.Enums;
using IxriTo.Utils;

namespace IxriTo.XmlTypes.Layout
{
	[Serializable]
	public class TickerLayoutData
	{

		public TickerLayoutData()
		{
			Active = false;
			IsTop = false;
			TickerType = TickerType.TEXT_REPLACE;
			Speed = 10;
			ColorFrom = "Blue";
			ColorTo = "Blue";
			Separator = " +++ ";
			Height = 0;
			FontData = new FontData();
		}

		public bool Active { get; set; }

		public bool IsTop { get; set; }

		public TickerType TickerType { get; set; }

		public int Speed { get; set; }

		public string ColorFrom { get; set; }

		public string ColorTo { get; set; }

		public string Separator { get; set; }

		public int Height { get; set; }

		public FontData FontData { get; set; }

		/// <summary>
		/// Always returns true. A missing file leaves the object unchanged, and load or parse
		/// errors propagate to the caller.
		/// </summary>
		public bool FromFile(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();

                doc.Load(filename);

                FromXml(doc.DocumentElement);
            }

            return true;
        }

        public void FromXml(XmlNode node)
        {
			Active = node.GetBool("Active", false);

			IsTop = node.GetBool("IsTop", false);

			// The stored number is an index into Enum.GetValues, which lists values in ascending
			// order, while ToXml writes the cast value. The two agree when members are numbered 0,
			// 1, 2 and so on, and an index past the end throws IndexOutOfRangeException.
			TickerType = (TickerType)Enum.GetValues(TickerType.GetType()).GetValue(node.GetInt("TickerType", 0));

			// The fallback for Speed is 20 here, whereas a new instance starts at 10.
			Speed = node.GetInt("Speed", 20);

			ColorFrom = node.GetString("ColorFrom", "Blue");

			ColorTo = node.GetString("ColorTo", "Blue");

			Separator = node.GetString("Separator", " +++ ");

			Height = node.GetInt("Height", 0);

			FontData.FromXml(node["Font"]);
        }

		public void ToXml(XmlNode node)
        {
			node.SetBool("Active", Active);

			node.SetBool("IsTop", IsTop);

			node.SetInt("TickerType", (int) TickerType);

			node.SetInt("Speed", Speed);

			node.SetString("ColorFrom", ColorFrom);

			node.SetString("ColorTo", ColorTo);

			node.SetString("Separator", Separator);

			node.SetInt("Height", Height);

			FontData.ToXml(node.AddNode("Font"));

		}

		public void ToFile(string filename)
		{
			var doc = new XmlDocument();
			var mainNode = doc.CreateElement("Ticker");
			doc.AppendChild(mainNode);
			ToXml(mainNode);
			doc.Save(filename);
		}


	}
}
