// Stand-in for the DevExpress WinForms PDF viewer, skins and look-and-feel: reads the page count (PDFsharp), draws nothing.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.LookAndFeel;
using PdfSharp.Pdf.IO;

namespace DevExpress.XtraPdfViewer
{
    public enum PdfZoomMode
    {
        FitToVisible
    }

    public enum PdfNavigationPaneVisibility
    {
        Default,
        Hidden
    }

    /// <summary>A user control, so it has the HScroll and VScroll properties that callers switch off.</summary>
    public class PdfViewer : System.Windows.Forms.UserControl
    {
        private int currentPageNumber;

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public PdfZoomMode ZoomMode { get; set; }
        public PdfNavigationPaneVisibility NavigationPaneVisibility { get; set; }
        public bool IsDocumentOpened { get; private set; }
        public int PageCount { get; private set; }

        /// <summary>One-based number of the page shown; a number outside the document is ignored.</summary>
        public int CurrentPageNumber
        {
            get { return currentPageNumber; }
            set
            {
                if (value >= 1 && value <= PageCount)
                    currentPageNumber = value;
            }
        }

        public void LoadDocument(string path)
        {
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                PageCount = document.PageCount;
            IsDocumentOpened = true;
            currentPageNumber = 1;
        }

        public void CloseDocument()
        {
            IsDocumentOpened = false;
            PageCount = 0;
            currentPageNumber = 0;
        }
    }
}

namespace DevExpress.XtraEditors
{
    public enum ScrollUIMode
    {
        Default,
        Touch
    }

    public class ScrollBarBase
    {
        /// <summary>Scroll bar style for every scroll bar of the process.</summary>
        public static ScrollUIMode UIMode { get; set; }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        internal Dictionary<string, Skins.SkinElement> SkinElements { get; } = new Dictionary<string, Skins.SkinElement>();

        public bool UseDefaultLookAndFeel { get; set; } = true;
        public Color SkinMaskColor { get; set; }
        public Color SkinMaskColor2 { get; set; }
    }
}

namespace DevExpress.Skins
{
    public enum SkinProductId
    {
        Ribbon
    }

    public class SkinColor
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
    }

    public class SkinElement
    {
        public SkinColor Color { get; } = new SkinColor();
    }

    public static class SkinManager
    {
        /// <summary>The named element of a look and feel's skin; each call for the same name gives the same element.</summary>
        public static SkinElement GetSkinElement(SkinProductId product, UserLookAndFeel lookAndFeel, string elementName)
        {
            lock (lookAndFeel.SkinElements)
            {
                string key = product + "/" + elementName;
                if (!lookAndFeel.SkinElements.TryGetValue(key, out SkinElement element))
                    lookAndFeel.SkinElements[key] = element = new SkinElement();
                return element;
            }
        }
    }
}
