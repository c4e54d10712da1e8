/*
 * Holds the visual settings of a text surface (colors, opacities, fonts, button and table sizes,
 * margins and media options) and moves them to and from XML. The constructor sets defaults, and
 * Copy duplicates another instance with its own font objects. FromXml overlays values read from a
 * node onto those currently held. ToXml writes each setting as a value plus one child element per
 * font, and ToFile and FromFile wrap this in a document whose root element is SurfaceLayoutData.
 */
using System;
using System.Xml;
using IxriTo.Enums;
using IxriTo.Utils;

namespace IxriTo.XmlTypes.Layout
{
	[Serializable]
	public class TextSurfaceLayoutData
	{
        /// <summary>
        /// These are public and static, so assigning a new value changes the defaults of every
        /// instance constructed afterwards, but not of instances already built.
        /// </summary>
        public static string DEF_TitleColor = "#FFFF6600";
        public static string DEF_SubTitleColor = "#FFFF6600";
        public static string DEF_DescColor = "#FFFF6600";
	
		#region Section Fonts and Colors

		/// <summary>
		/// Colors are plain strings holding either ARGB hex such as "#FFFF6600" or a name such as
		/// "White"; nothing here checks them.
		/// </summary>
		public string TitleBackColor {get; set;}

		public string SubTitleBackColor {get; set;}

		public string DescBackColor {get; set;}

		/// <summary>
		/// Opacity values are stored as given. Defaults are 40 for section backgrounds and 100 for
		/// buttons and the overall background.
		/// </summary>
		public int TitleBackOpacity {get; set;}

		public int SubTitleBackOpacity { get; set; }

		public int DescBackOpacity { get; set; }

		public int ButtonBackOpacity { get; set; }

		public int CornerRadius { get; set; }

		public string BackColor { get; set; }

		public string TitleColor { get; set; }

		public string SubTitleColor { get; set; }

		public string DescColor { get; set; }

		public string DivColor { get; set; }

		public bool CapitalsSmallCaps { get; set; }

		/// <summary>
		/// Each font carries its own Color, which the constructor and FromXml seed from the
		/// matching color property. Later changes to that property do not update the font.
		/// </summary>
		public FontData TitleFont { get; set; }

		public FontData SubTitleFont { get; set; }

		public FontData  DescriptionFont { get; set; }

		public FontData  ButtonTitleFont { get; set; }

		public FontData  ButtonDescriptionFont { get; set; }

		/// <summary>
		/// Margin and the four side margins are independent values, all zero by default; nothing
		/// here derives one from the others.
		/// </summary>
		public int Margin { get; set; }
		public int MarginTop { get; set; }
		public int MarginLeft { get; set; }
		public int MarginBottom { get; set; }
		public int MarginRight { get; set; }

		#endregion

		#region Section Buttons

		public string ButtonBackColor { get; set; }

		public string ButtonTextColor { get; set; }

		public string ButtonDescTextColor { get; set; }

		public int ButtonWidth { get; set; }

		public int ButtonHeight { get; set; }

		public int CarouselButtonWidth { get; set; }

		public int CarouselButtonHeight { get; set; }

		public int ButtonCornerRadius { get; set; }

		public int ButtonAlignmentParam { get; set; }
		#endregion

		#region Section Tables
		/// <summary>
		/// The XML key matches this property name exactly. Keys are string literals, so renaming
		/// the property does not change what is read or written.
		/// </summary>
		public int TableRowHeigth { get; set; }

		public int TitleHeight { get; set; }

		public bool TableHorizontalSeparator { get; set; }

		public bool TableVerticalSeparator { get; set; }

		public int TableOddRowLightness { get; set; }

		public int BackgroundOpacity { get; set; }

		public bool UseThisInsteadDefaults { get; set; }

		#endregion

		#region Section Video


		public AspectRatioType AspectRatioType { get; set; }


		public bool AutoBackground { get; set; }


		/// <summary>
		/// ImageAnimations and ImageAnimationsV2 are stored side by side and both serialized, and
		/// neither is derived from the other.
		/// </summary>
		public bool ImageAnimations { get; set; }


		public ImageAnimationType ImageAnimationsV2 { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Color properties are assigned before the fonts further down, so each font can copy a
		/// color that is already set.
		/// </summary>
		public TextSurfaceLayoutData()
		{
		    BackColor = "White";

		    TitleColor = DEF_TitleColor;

		    SubTitleColor = DEF_SubTitleColor;

		    DivColor = "#FFFF6600";

		    DescColor = DEF_DescColor;

		    ButtonBackColor = "Green";

		    ButtonTextColor = "White";

		    ButtonDescTextColor = "White";

		    CapitalsSmallCaps = true;

		    UseThisInsteadDefaults = false;

		    ButtonWidth = 150;

		    ButtonHeight = 50;

		    CarouselButtonWidth = 300;

		    CarouselButtonHeight = 400;

		    BackgroundOpacity = 100;

			AspectRatioType = AspectRatioType.FILL;

		    TableRowHeigth = 0;

		    TableHorizontalSeparator = true;

		    TableVerticalSeparator = true;

		    TableOddRowLightness = 10;

		    // TitleColor must already hold its default here, since the font copies the string
		    // value at this point.
		    TitleFont = new FontData();
		    TitleFont.Color = TitleColor;

		    SubTitleFont = new FontData();
		    SubTitleFont.Color = SubTitleColor;

		    DescriptionFont = new FontData();
		    DescriptionFont.Color = DescColor;

		    TitleHeight = 30;

		    // Button fonts take their colors from ButtonTextColor and ButtonDescTextColor, which
		    // were set above.
		    ButtonTitleFont = new FontData();
		    ButtonTitleFont.Color = ButtonTextColor;

		    ButtonDescriptionFont = new FontData();
		    ButtonDescriptionFont.Color = ButtonDescTextColor;

		    TitleBackColor = "Grey";

		    SubTitleBackColor = "Grey";

		    DescBackColor = "Grey";

		    TitleBackOpacity = 40;

		    SubTitleBackOpacity = 40;

		    DescBackOpacity = 40;

		    ButtonBackOpacity = 100;

		    CornerRadius = 3;

		    ButtonCornerRadius = 3;

		    ButtonAlignmentParam = 0;

		    ImageAnimations = false;

			ImageAnimationsV2 = ImageAnimationType.DISABLED;

		    AutoBackground = true;
		    
		    Margin = 0;
		    MarginTop = 0;
		    MarginLeft = 0;
		    MarginBottom = 0;
		    MarginRight = 0;
		}

	    /// <summary>
	    /// Plain values and color strings are assigned directly, while fonts are duplicated through
	    /// FontData.Copy so the two layouts do not share font objects. TitleFont and
	    /// DescriptionFont are dereferenced without a null check, so copiedItem must have both. The
	    /// other three fonts become null when the source's fonts are null.
	    /// </summary>
	    public void Copy(TextSurfaceLayoutData copiedItem)
		{
			UseThisInsteadDefaults = copiedItem.UseThisInsteadDefaults;
			BackColor = copiedItem.BackColor;
			TitleColor = copiedItem.TitleColor;
			SubTitleColor = copiedItem.SubTitleColor;
			DivColor = copiedItem.DivColor;
			DescColor = copiedItem.DescColor;
			CapitalsSmallCaps = copiedItem.CapitalsSmallCaps;
			TitleFont = copiedItem.TitleFont.Copy();
			SubTitleFont = copiedItem.SubTitleFont?.Copy();
			DescriptionFont = copiedItem.DescriptionFont.Copy();
			ButtonTitleFont = copiedItem.ButtonTitleFont?.Copy();
			ButtonDescriptionFont = copiedItem.ButtonDescriptionFont?.Copy();
			ButtonBackColor = copiedItem.ButtonBackColor;
			ButtonTextColor = copiedItem.ButtonTextColor;
			ButtonDescTextColor = copiedItem.ButtonDescTextColor;
			ButtonWidth = copiedItem.ButtonWidth;
			ButtonHeight = copiedItem.ButtonHeight;
			CarouselButtonWidth = copiedItem.CarouselButtonWidth;
			CarouselButtonHeight = copiedItem.CarouselButtonHeight;
			BackgroundOpacity = copiedItem.BackgroundOpacity;
			AspectRatioType = copiedItem.AspectRatioType;
			ImageAnimations = copiedItem.ImageAnimations;
			ImageAnimationsV2 = copiedItem.ImageAnimationsV2;
			AutoBackground = copiedItem.AutoBackground;
			TableRowHeigth = copiedItem.TableRowHeigth;
			TableHorizontalSeparator = copiedItem.TableHorizontalSeparator;
			TableVerticalSeparator = copiedItem.TableVerticalSeparator;
			TableOddRowLightness = copiedItem.TableOddRowLightness;
			TitleHeight = copiedItem.TitleHeight;
			TitleBackColor = copiedItem.TitleBackColor;
			SubTitleBackColor = copiedItem.SubTitleBackColor;
			DescBackColor = copiedItem.DescBackColor;
			TitleBackOpacity = copiedItem.TitleBackOpacity;
			SubTitleBackOpacity = copiedItem.SubTitleBackOpacity;
			DescBackOpacity = copiedItem.DescBackOpacity;
			ButtonBackOpacity = copiedItem.ButtonBackOpacity;
			CornerRadius = copiedItem.CornerRadius;
			ButtonCornerRadius = copiedItem.ButtonCornerRadius;
			ButtonAlignmentParam = copiedItem.ButtonAlignmentParam;
			Margin = copiedItem.Margin;
			MarginTop = copiedItem.MarginTop;
			MarginLeft = copiedItem.MarginLeft;
		    MarginBottom = copiedItem.MarginBottom;
			MarginRight = copiedItem.MarginRight;
		}

		#endregion


        /// <summary>
        /// Overlays the node onto the current state. Most reads pass the property's current value
        /// as the second argument of the GetX helpers. UseThisInsteadDefaults, ImageAnimations,
        /// ImageAnimationsV2, AutoBackground, CapitalsSmallCaps, TitleHeight and AspectRatioType
        /// pass fixed literals instead. For example, ImageAnimations passes true although the
        /// constructor sets false.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            UseThisInsteadDefaults = node.GetBool("UseThisInsteadDefaults", false);

            BackColor = node.GetString("BackColor", BackColor);

            TitleColor = node.GetString("TitleColor", TitleColor);

            SubTitleColor = node.GetString("SubTitleColor", SubTitleColor);

            DivColor = node.GetString("DivColor", DivColor);

            DescColor = node.GetString("DescColor", DescColor);

            TitleBackColor = node.GetString("TitleBackColor", TitleBackColor);

            SubTitleBackColor = node.GetString("SubTitleBackColor", SubTitleBackColor);

            DescBackColor = node.GetString("DescBackColor", DescBackColor);

            TitleBackOpacity = node.GetInt("TitleBackOpacity", TitleBackOpacity);

            SubTitleBackOpacity = node.GetInt("SubTitleBackOpacity", SubTitleBackOpacity);

            DescBackOpacity = node.GetInt("DescBackOpacity", DescBackOpacity);

            ButtonBackOpacity = node.GetInt("ButtonBackOpacity", ButtonBackOpacity);

            CornerRadius = node.GetInt("CornerRadius", CornerRadius);

            ButtonCornerRadius = node.GetInt("ButtonCornerRadius", ButtonCornerRadius);

            ButtonAlignmentParam = node.GetInt("ButtonAlignmentParam", ButtonAlignmentParam);

            ImageAnimations = node.GetBool("ImageAnimations", true);

			// The enum is read as its integer value, matching the cast in ToXml, with 0 as the
			// fallback argument.
			ImageAnimationsV2 = (ImageAnimationType)node.GetInt("ImageAnimationsV2", 0);

            AutoBackground = node.GetBool("AutoBackground", true);

            CapitalsSmallCaps = node.GetBool("CapitalsSmallCaps", true);

            // Colors are read before fonts so that a missing font element can be rebuilt from the
            // color just loaded. A present element is read into the existing font object, which
            // must therefore be non-null, as the constructor ensures.
            if (node["TitleFont"] == null)
            {
                TitleFont = new FontData();
                TitleFont.Color = TitleColor;
            }
            else
            {
                TitleFont.FromXml(node["TitleFont"]);
            }

		    if (node["SubTitleFont"] == null)
		    {
		        SubTitleFont = new FontData();
		        SubTitleFont.Color = SubTitleColor;
		    }
		    else
		    {
		        SubTitleFont.FromXml(node["SubTitleFont"]);
		    }

		

            if (node["DescriptionFont"] == null)
            {
                DescriptionFont = new FontData();
                DescriptionFont.Color = DescColor;
            }
            else
            {
                DescriptionFont.FromXml(node["DescriptionFont"]);
            }

	

            // The fallback color looks up the "ButtonTextColor" key itself because the
            // ButtonTextColor property is only loaded further down. Using the property here would
            // give its previous value.
            if (node["ButtonTitleFont"] == null)
            {
                ButtonTitleFont = new FontData();
                ButtonTitleFont.Color = node.GetString("ButtonTextColor", ButtonTextColor);
            }
            else
            {
                ButtonTitleFont.FromXml(node["ButtonTitleFont"]);
            }

            if (node["ButtonDescriptionFont"] == null)
            {
	            ButtonDescriptionFont = new FontData();
                ButtonDescriptionFont.Color = node.GetString("ButtonDescTextColor", ButtonDescTextColor);
            }
            else
            {
                ButtonDescriptionFont.FromXml(node["ButtonDescriptionFont"]);
            }

            ButtonBackColor = node.GetString("ButtonBackColor", ButtonBackColor);

            ButtonTextColor = node.GetString("ButtonTextColor", ButtonTextColor);

            ButtonDescTextColor = node.GetString("ButtonDescTextColor", ButtonDescTextColor);

            ButtonWidth = node.GetInt("ButtonWidth", ButtonWidth);

            ButtonHeight = node.GetInt("ButtonHeight", ButtonHeight);

            CarouselButtonWidth = node.GetInt("CarouselButtonWidth", CarouselButtonWidth);

            CarouselButtonHeight = node.GetInt("CarouselButtonHeight", CarouselButtonHeight);

            // TitleHeight passes 30, the constructor's default, rather than the current value.
            TitleHeight = node.GetInt("TitleHeight", 30);

            TableRowHeigth = node.GetInt("TableRowHeigth", TableRowHeigth);

            TableHorizontalSeparator = node.GetBool("TableHorizontalSeparator", TableHorizontalSeparator);

            TableVerticalSeparator = node.GetBool("TableVerticalSeparator", TableVerticalSeparator);

            TableOddRowLightness = node.GetInt("TableOddRowLightness", TableOddRowLightness);

            BackgroundOpacity = node.GetInt("BackgroundOpacity", BackgroundOpacity);

            // The stored integer is cast straight to the enum with no range check, so an unknown
            // number becomes an enum value with no name.
            AspectRatioType = (AspectRatioType) node.GetInt("AspectRatioType", 0);
            
            Margin = node.GetInt("Margin", Margin);
            MarginTop = node.GetInt("MarginTop", MarginTop);
            MarginLeft = node.GetInt("MarginLeft", MarginLeft);
            MarginBottom = node.GetInt("MarginBottom", MarginBottom);
            MarginRight = node.GetInt("MarginRight", MarginRight);
        }

	    /// <summary>
	    /// Writes every property as a typed value and each of the five fonts into its own child
	    /// node, so each font must be non-null when this runs. FromXml reads the same keys back.
	    /// </summary>
	    public void ToXml(XmlNode node)
	    {
            node.SetBool("UseThisInsteadDefaults", UseThisInsteadDefaults);

            node.SetString("BackColor", BackColor);

            node.SetString("TitleColor", TitleColor);
            
            node.SetString("SubTitleColor", SubTitleColor);

            node.SetString("DivColor", DivColor);

            node.SetString("DescColor", DescColor);
            
            node.SetString("TitleBackColor", TitleBackColor);

            node.SetString("SubTitleBackColor", SubTitleBackColor);
            
            node.SetString("DescBackColor", DescBackColor);
            
            node.SetInt("TitleBackOpacity", TitleBackOpacity);
            
            node.SetInt("SubTitleBackOpacity", SubTitleBackOpacity);
			
			node.SetInt("ButtonBackOpacity", ButtonBackOpacity);

            node.SetInt("DescBackOpacity", DescBackOpacity);
            
            node.SetInt("CornerRadius", CornerRadius);
            
            node.SetInt("ButtonCornerRadius", ButtonCornerRadius);
            
            node.SetInt("ButtonAlignmentParam", ButtonAlignmentParam);
            
            node.SetBool("ImageAnimations", ImageAnimations);

	        node.SetInt("ImageAnimationsV2", (int)ImageAnimationsV2);

            node.SetBool("AutoBackground", AutoBackground);

			node.SetBool("CapitalsSmallCaps", CapitalsSmallCaps);

	        TitleFont.ToXml(node.AddNode("TitleFont"));

		    SubTitleFont.ToXml(node.AddNode("SubTitleFont"));

	        DescriptionFont.ToXml(node.AddNode("DescriptionFont"));

	        ButtonTitleFont.ToXml(node.AddNode("ButtonTitleFont"));

	        ButtonDescriptionFont.ToXml(node.AddNode("ButtonDescriptionFont"));

            node.SetString("ButtonBackColor", ButtonBackColor);

            node.SetString("ButtonTextColor", ButtonTextColor);

            node.SetString("ButtonDescTextColor", ButtonDescTextColor);
            
            node.SetInt("ButtonWidth", ButtonWidth);

            node.SetInt("ButtonHeight", ButtonHeight);

            node.SetInt("CarouselButtonWidth", CarouselButtonWidth);

            node.SetInt("CarouselButtonHeight", CarouselButtonHeight);

            node.SetInt("TitleHeight", TitleHeight);

            node.SetInt("TableRowHeigth", TableRowHeigth);
            
            node.SetBool("TableHorizontalSeparator", TableHorizontalSeparator);
            
            node.SetBool("TableVerticalSeparator", TableVerticalSeparator);
            
            node.SetInt("TableOddRowLightness", TableOddRowLightness);
            
            node.SetInt("BackgroundOpacity", BackgroundOpacity);

            node.SetInt("AspectRatioType", (int)AspectRatioType);
            
            node.SetInt("Margin", Margin);
            node.SetInt("MarginTop", MarginTop);
            node.SetInt("MarginLeft", MarginLeft);
            node.SetInt("MarginBottom", MarginBottom);
            node.SetInt("MarginRight", MarginRight);
        }

		/// <summary>
		/// Builds a fresh document with root element SurfaceLayoutData and saves it, replacing any
		/// existing file of that name.
		/// </summary>
		public void ToFile(string filename)
		{
			var doc = new XmlDocument();
			var mainNode = doc.CreateElement("SurfaceLayoutData");
			doc.AppendChild(mainNode);
			ToXml(mainNode);
			doc.Save(filename);
		}

		/// <summary>
		/// Reports failure by returning the exception instead of throwing; a missing file or a
		/// successful load returns null. If FromXml throws partway, the properties assigned before
		/// the failure keep their new values.
		/// </summary>
		public Exception FromFile(string filename)
		{
			if (System.IO.File.Exists(filename))
		    {
                var doc = new XmlDocument();
                try
                {
                    doc.Load(filename);
                    FromXml(doc.DocumentElement);
                }
                catch (Exception e)
                {
                    return e;
                }
		    }

		    return null;
		}
	}
}
