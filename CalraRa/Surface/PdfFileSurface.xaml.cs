/*
 * Shows a PDF, Word-family document or presentation as a timed slideshow of pages inside a
 * Syncfusion PdfViewer. Open resolves the file and, for documents and presentations, converts it
 * to a PDF next to the source, reusing that PDF if it already exists. It loads the file only when
 * the path differs from the last one and works out the time per page. Loading raises
 * DocumentLoaded, which jumps to the first page of the configured range. Start runs a
 * DispatcherTimer whose ticks advance one page with a fade until the last page of the document or
 * range, which sets IsFinished. FitSizeToPage keeps the viewer width matched to the current page's
 * aspect ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using System.IO;
using MibeFen.Utils;
using System.Threading.Tasks;
using Syncfusion.Windows.PdfViewer;
using System.Windows.Media;
using CalraRa.Utils;
using Syncfusion.DocToPDFConverter;
using Syncfusion.Pdf;
using Syncfusion.PresentationToPdfConverter;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;

namespace CalraRa.Surface
{
    public partial class PdfFileSurface : UserControl, ISurface
    {
        /// <summary>
        /// Log source name for the conversion helpers, which log without a region.
        /// </summary>
        private static string logPref = "PdfFileSurface";

        /// <summary>
        /// Set by OnTick once the last page of the document or range has had its interval; reset by
        /// Start.
        /// </summary>
        private bool isFinished = false;
        /// <summary>
        /// Path last passed to pdfViewer.Load; Open skips reloading when the resolved path matches.
        /// Stop empties it, so the next Open reloads even the same file.
        /// </summary>
        private string currentFilename = "";
        private bool hasError = false;
        private int region;
        /// <summary>
        /// Zero-based index of the page on display; pdfViewer.GotoPage takes one-based numbers, so
        /// its callers add 1.
        /// </summary>
        int currentPageIndex = 0;
        /// <summary>
        /// One-based first page of the range, from PlaylistItemTypeParam; 0 or less starts at the
        /// first page.
        /// </summary>
        int fromPageNumber = 0;
        /// <summary>
        /// One-based last page of the range, from PlaylistItemTypeParam2; 0 or less runs to the end
        /// of the document.
        /// </summary>
        int toPageNumber = 0;

        private DispatcherTimer timer;
        /// <summary>
        /// Milliseconds per page, computed by Open (at least 2000) and used by Start as the timer
        /// interval.
        /// </summary>
        private int sleepTime = 0;

        public PdfFileSurface(int region)
        {
            InitializeComponent();
            this.region = region;


            // Hides the viewer's thumbnails, bookmarks, layers, page organizer, redaction and form
            // tools so only the page content shows.
            pdfViewer.ThumbnailSettings.IsVisible = false;
            pdfViewer.IsBookmarkEnabled = false;
            pdfViewer.EnableLayers = false;
            pdfViewer.PageOrganizerSettings.IsIconVisible = false;
            pdfViewer.EnableRedactionTool = false;
            pdfViewer.FormSettings.IsIconVisible = false;
            pdfViewer.DocumentLoaded += PdfViewer_DocumentLoaded;

        }


        public bool HasAudio
        {
            get { return false; }
        }

        /// <summary>
        /// True because the surface ends itself through IsFinished once the pages run out.
        /// </summary>
        public bool HasDuration
        {
            get { return true; }
        }
        public bool AnimationSupported
        {
            get { return true; }
        }

        public bool HasError
        {
            get
            {
                return hasError;
            }
        }


        public string GetSpeechText
        {
            get
            {
                return "";
            }
        }


        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        public bool IsStatic
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Documents and presentations are accepted because Open converts them to PDF before
        /// loading.
        /// </summary>
        public bool IsSupported(PlaylistItem playlistItem)
        {
            if (playlistItem.PlaylistItemType == PlaylistItemType.PdfFile ||
                playlistItem.PlaylistItemType == PlaylistItemType.Documents ||
                playlistItem.PlaylistItemType == PlaylistItemType.PowerPointFile)
            {
                return true;
            }
            return false;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            hasError = false;
            // Starts from the region's default layout; the item's own layout replaces it only when
            // UseThisInsteadDefaults is set. Only BackColor is used here, with Colors.Transparent
            // passed as the fallback.
            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }

            var back = GraphicUtils.ToDrawingColor(GraphicUtils.ColorFromString(textSurfaceLayoutData.BackColor, Colors.Transparent));
            canvas.Background = GraphicUtils.BrushFromColor(GraphicUtils.ColorFromString(textSurfaceLayoutData.BackColor, Colors.Transparent));

            fromPageNumber = playlistItem.PlaylistItemTypeParam;
            toPageNumber = playlistItem.PlaylistItemTypeParam2;

            try
            {
                string filename = Path.Combine(filesPath, playlistItem.FileName);

                // Both converters return the sibling .pdf path even when conversion fails or the
                // extension is unsupported, so such cases reach the File.Exists check below and
                // throw.
                if(playlistItem.PlaylistItemType == PlaylistItemType.PowerPointFile)
                    filename = PptxToPdf(filename);

                if (playlistItem.PlaylistItemType == PlaylistItemType.Documents)
                    filename = DocumentToPdf(filename);

                if (!File.Exists(filename))
                {
                    throw new Exception("File not exists: " + filename);
                }

                // When the path matches, no load happens, DocumentLoaded does not fire, and the
                // viewer keeps its current document and page.
                if (!currentFilename.Equals(filename))
                {
                    // DocumentLoaded (wired once in the constructor) goes to the first page of the range.
                    pdfViewer.Load(filename);
                    currentFilename = filename;
                }

                pdfViewer.Visibility = Visibility.Visible;
                // Example: item StaticDisplayTimeSec 0 with default 1 gives defTime 1, which is
                // raised to 2, so 2000 ms per page; an item value of 10 gives 10000 ms.
                int defTime = defaultStaticDisplayTimeSec;
                if (playlistItem.StaticDisplayTimeSec != 0)
                {
                    defTime = playlistItem.StaticDisplayTimeSec;
                }
                if (defTime < 2) { defTime = 2; };
                sleepTime = defTime * 1000;


                return true;
            }
            catch (Exception e)
            {
                // A missing file or a failed load marks the surface as errored, and Open returns
                // false.
                hasError = true;
                LogWriter.Instance.ExceptionLog(region, this, e);
                return false;
            }
        }

        /// <summary>
        /// Open must run first so that sleepTime holds the per-page interval; each call builds a
        /// new timer with that interval.
        /// </summary>
        public void Start()
        {

           
            try {
                LogWriter.Instance.Msg(region, this, "Start");
                pdfViewer.ZoomMode = ZoomMode.FitPage;
                isFinished = false;
                timer = new DispatcherTimer();
                timer.Tick += new EventHandler(OnTick);
                timer.Interval = TimeSpan.FromMilliseconds(sleepTime);
                timer.Start();
            }
            catch (Exception e)
            {
                hasError = true;
                LogWriter.Instance.ExceptionLog(region, this, e);
            }

        }


        public void OnTick(object sender, EventArgs e)
        {
            // Ticks that come before the document has loaded do nothing; the timer keeps running.
            if (pdfViewer.LoadedDocument == null)
            {
                return;
            }



            // The check runs at a tick, so the last page stays on screen for a full interval.
            // Example: range to page 3, at index 2: 2+1 >= 3 finishes. With toPageNumber 0 and 5
            // pages, finishing comes at index 4.
            if ((currentPageIndex + 1) >= pdfViewer.PageCount
                || (toPageNumber > 0 && (currentPageIndex + 1) >= toPageNumber)
                )
            {
                timer.Stop();
                isFinished = true;

                return;
            }
            else
            {
                LoadNextPage();
            }
        }

        private void LoadNextPage()
        {
            try
            {
                // The timer is paused while navigating and started again after, so the next page's
                // interval counts from the page change.
                timer?.Stop();
                currentPageIndex++;
                LogWriter.Instance.Msg(region, this, "LoadNextPage " + currentPageIndex);
                GoToPage(currentPageIndex, true);

                timer?.Start();
            }
            catch (Exception e)
            {
                hasError = true;
                LogWriter.Instance.ExceptionLog(region, this, e);
            }
        }

        private void GoToPage(int pageNumber, bool withFade)
        {
            try
            {
                LogWriter.Instance.Msg(region, this, "GoToPage "+pageNumber+" / "+ pdfViewer.PageCount);
                // The index is stored before the range check. An out-of-range request still
                // updates it, and FitSizeToPage then returns early for it.
                currentPageIndex = pageNumber;
                if (pageNumber >= 0 && pageNumber <= (pdfViewer.PageCount - 1))
                {
                    if (withFade)
                    {
                        // The page switch waits for the 300 ms fade-out, then resizes and fades
                        // back in over 300 ms, about 600 ms in total. The FitSizeToPage call after
                        // this branch runs at once, before the fade-out ends.
                        var animation = new DoubleAnimation(1.0, 0.0, TimeSpan.FromMilliseconds(300));
                        
                        animation.Completed += (s, e) =>
                        {
                            // GotoPage is one-based, hence pageNumber + 1.
                            pdfViewer.GotoPage(pageNumber + 1);
                            FitSizeToPage();

                            var fadeInAnimation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(300));
                            pdfViewer.BeginAnimation(OpacityProperty, fadeInAnimation);
                        };
                        pdfViewer.BeginAnimation(OpacityProperty, animation);
                    }
                    else
                    {
                        pdfViewer.GotoPage(pageNumber+1);
                    }

                    FitSizeToPage();
                }

            }
            catch (Exception e)
            {
                hasError = true;
                LogWriter.Instance.ExceptionLog(region, this, e);
            }
        }

        public void Stop()
        {
            // Clearing currentFilename makes the next Open reload the file, which fires
            // DocumentLoaded and returns to the range's first page.
            hasError = false;
            timer?.Stop();
            currentFilename = "";
            timer = null;
        }
        public void WasHidden()
        {
            // Releases the loaded document and hides the viewer; currentFilename is left unchanged
            // here.
            pdfViewer.Unload();

            pdfViewer.Visibility = Visibility.Hidden;
        }

        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // On resize, the canvas takes the container width, GraphUtils lays out its height, and
            // the viewer width is re-fitted to the page.
            canvas.Width = mainCanv.ActualWidth;
            GraphUtils.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);

            FitSizeToPage();
        }

        /// <summary>
        /// Fires after each pdfViewer.Load. It waits 400 ms, then jumps without a fade to the range
        /// start: fromPageNumber 3 gives index 2, and 0 gives index 0.
        /// </summary>
        private async void PdfViewer_DocumentLoaded(object sender, EventArgs e)
        {
            await Task.Delay(400);


            GoToPage(fromPageNumber > 0 ? fromPageNumber - 1 : 0, false);
        }


        /// <summary>
        /// Sets only the viewer width, from its current height and the page's width/height ratio.
        /// Example: page 612×792 in a 900-high viewer gives a ratio of about 0.7727 and a width of
        /// about 695.5.
        /// </summary>
        private void FitSizeToPage()
        {
            if (pdfViewer.LoadedDocument == null)
                return;

            // The viewer's pages are not used until the index is known to be within the loaded
            // document.
            if (currentPageIndex < 0 || currentPageIndex >= pdfViewer.LoadedDocument.Pages.Count)
                return;

            var page = pdfViewer.LoadedDocument.Pages[currentPageIndex];

            var pageW = page.Size.Width;
            var pageH = page.Size.Height;


            var frameH = pdfViewer.ActualHeight;

            double ratio = pageW / pageH;


            double calcFrameW = frameH * ratio;


            pdfViewer.Width = calcFrameW;
        }

        private string DocumentToPdf(string documentFilename)
        {
                // The PDF path is the source path with a .pdf extension. An existing file there is
                // used as is and no conversion runs.
                var pdfPath = Path.ChangeExtension(documentFilename, ".pdf");
            if (File.Exists(documentFilename) && !File.Exists(pdfPath))
            {
                try
                {

                    var formatType = GetFormatTypeFromExtension(documentFilename);
                    // Automatic marks an extension with no mapping, and such files are not
                    // converted.
                    if (formatType != FormatType.Automatic)
                    {
                     
                        //Loads or opens an existing Word document through Document class
                        using (WordDocument document = new WordDocument(documentFilename, formatType))
                        {

                            //Instantiation of DocToPDFConverter, disposed also when conversion fails
                            using (DocToPDFConverter converter = new DocToPDFConverter())
                            //Converts Word document into PDF document, closed also when saving fails
                            using (PdfDocument pdfDocument = converter.ConvertToPDF(document))
                            {
                                pdfDocument.Save(pdfPath);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Conversion errors are only logged; the caller finds the PDF missing and
                    // fails in Open.
                    LogWriter.Instance.ExceptionLog(logPref, e);
                }
            }

            return pdfPath;
        }

        /// <summary>
        /// Maps the extension, case-insensitively, to a DocIO format; any other extension gives
        /// Automatic.
        /// </summary>
        private FormatType GetFormatTypeFromExtension(string filename)
        {
            var ext = Path.GetExtension(filename).ToLowerInvariant();
            switch(ext)
            {
                case ".doc":
                    return FormatType.Doc;

                case ".docx":
                    return FormatType.Docx;

                    case ".dotx":
                        return FormatType.Dotx;

                    case ".docm":
                        return FormatType.Docm;

                    case ".dotm":
                        return FormatType.Dotm;

                    case ".rtf":
                        return FormatType.Rtf;

                    case ".txt":
                        return FormatType.Txt;

                    default:
                        return FormatType.Automatic;
            }
        }

        private string PptxToPdf(string ppFilename)
        {
            // Same caching rule as DocumentToPdf: conversion runs only when the source exists and
            // no PDF is beside it yet.
            var pdfPath = Path.ChangeExtension(ppFilename, ".pdf");
            if (File.Exists(ppFilename) && !File.Exists(pdfPath))
            {
                try{
                    //Creates a new instance for PresentationToPdfConverterSettings
                    PresentationToPdfConverterSettings settings = new PresentationToPdfConverterSettings();
                    // Embeds complete fonts in the PDF so it renders without the presentation's
                    // fonts installed.
                    settings.EmbedFonts = true;
                    settings.EmbedCompleteFonts = true;
                    settings.RecreateNestedMetafile = true;

                    //Open an existing presentatin file
                    using (Syncfusion.Presentation.IPresentation presentation = Syncfusion.Presentation.Presentation.Open(ppFilename))
                    {
                        //Convert Presentation to PDF with specific settings
                        using (PdfDocument pdfDocument = PresentationToPdfConverter.Convert(presentation, settings))
                        {
                            //Saves the pdf file
                            pdfDocument.Save(pdfPath);
                        }
                    }

                } catch (Exception e)
                {
                    // Errors are logged and not rethrown; Open then throws on the missing PDF.
                    LogWriter.Instance.ExceptionLog(logPref, e);
                }
            }

            return pdfPath;
        }
    }
}
