// Stand-in for the Syncfusion WPF PDF viewer: reads the pages of the PDF it is given and draws nothing.
using System;
using System.Windows.Controls;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Windows.PdfViewer
{
    public enum ZoomMode
    {
        Default,
        FitPage
    }

    public class ThumbnailSettings
    {
        public bool IsVisible { get; set; } = true;
    }

    public class PageOrganizerSettings
    {
        public bool IsIconVisible { get; set; } = true;
    }

    public class FormSettings
    {
        public bool IsIconVisible { get; set; } = true;
    }

    public class PdfViewerControl : Control
    {
        public ThumbnailSettings ThumbnailSettings { get; } = new ThumbnailSettings();
        public PageOrganizerSettings PageOrganizerSettings { get; } = new PageOrganizerSettings();
        public FormSettings FormSettings { get; } = new FormSettings();
        public bool IsBookmarkEnabled { get; set; } = true;
        public bool EnableLayers { get; set; } = true;
        public bool EnableRedactionTool { get; set; } = true;
        public ZoomMode ZoomMode { get; set; }

        public PdfLoadedDocument LoadedDocument { get; private set; }
        public int PageCount => LoadedDocument == null ? 0 : LoadedDocument.Pages.Count;
        /// <summary>One-based number of the page shown; 0 when no document is loaded.</summary>
        public int CurrentPageIndex { get; private set; }

        /// <summary>Raised through the dispatcher once Load has returned, as the viewer does after its layout.</summary>
        public event EventHandler DocumentLoaded;

        public void Load(string filePath)
        {
            LoadedDocument = new PdfLoadedDocument(filePath);
            CurrentPageIndex = 1;
            Dispatcher.BeginInvoke(new Action(() => DocumentLoaded?.Invoke(this, EventArgs.Empty)));
        }

        /// <summary>Shows the one-based page; a number outside the document is ignored.</summary>
        public void GotoPage(int pageNumber)
        {
            if (pageNumber >= 1 && pageNumber <= PageCount)
                CurrentPageIndex = pageNumber;
        }

        public void Unload()
        {
            LoadedDocument = null;
            CurrentPageIndex = 0;
        }
    }
}
