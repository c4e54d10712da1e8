/*
 * Shows a PDF as an automatic page slideshow. A DevExpress WinForms PdfViewer is hosted inside
 * this WPF control. Open applies the layout's background color, reads the page range from the
 * item's two type parameters, loads the file, hides the scroll bars and computes the per-page
 * interval. Start shows the first page and starts a DispatcherTimer. Each tick advances one page
 * until the last page of the range or document, then sets the flag that IsFinished reports. Stop
 * drops the timer and WasHidden closes the document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.IO;

using IxriTo.Enums;
using IxriTo.XmlTypes;

using DevExpress.XtraEditors;
using DevExpress.XtraPdfViewer;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.Utils;
using System.Windows.Interop;

namespace CalraRa.Surface
{
    public partial class PdfFileFormsSurface : UserControl, ISurface
    {
        private static string logPref = "PdfFileFormsSurface";
        bool isFinished = false;
        int region;

        private int currentPageNumber;

        /// <summary>
        /// The setter keeps the field and the viewer page in step. Reads come from the field, not
        /// the viewer.
        /// </summary>
        private int CurrentPageNumber
        {
            get { return this.currentPageNumber; }
            set
            {
                this.currentPageNumber = value;
                this.pdfViewer.CurrentPageNumber = value;
            }
        }

        /// <summary>
        /// Page range from the item parameters. A value of 0 or less means no limit: the first page
        /// defaults to 1 and there is no upper stop.
        /// </summary>
        private int fromPageNumber, toPageNumber;
        private DevExpress.XtraPdfViewer.PdfViewer pdfViewer;
        private string fileName;
        DispatcherTimer timer;
        int sleepTime;


        public PdfFileFormsSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            this.pdfViewer = new DevExpress.XtraPdfViewer.PdfViewer  {
                Dock = System.Windows.Forms.DockStyle.Fill,
                ZoomMode = DevExpress.XtraPdfViewer.PdfZoomMode.FitToVisible
            };
            this.host.Child = this.pdfViewer;
            // This is a static property, so it sets the scroll bar UI mode for DevExpress scroll
            // bars generally, not just this viewer.
            DevExpress.XtraEditors.ScrollBarBase.UIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
        }

        public bool HasAudio { get { return false; } }


        public bool HasDuration { get { return true; } }

        public string GetSpeechText { get { return ""; } }

        public bool HasError { get { return false; } }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return this.isFinished;
        }

        public bool IsStatic { get { return false; } }


        public bool IsSupported(PlaylistItem playlistItem)
        {
            PlaylistItemType type = playlistItem.PlaylistItemType;
            if (type == PlaylistItemType.PdfFile)
            {
                return true;
            }

            return false;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            TextSurfaceLayoutData layout = ConfigManager.Instance.GetTextSurfaceLayoutData(this.region);
            if (playlistItem.textSurfaceLayoutData != null)
            {
                if (playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                {
                    layout = playlistItem.textSurfaceLayoutData;
                }
            }

            this.pdfViewer.LookAndFeel.UseDefaultLookAndFeel = false;
            // An unparsable or empty BackColor falls back to transparent.
            System.Windows.Media.Color color = GraphicUtils.ColorFromString(layout.BackColor, System.Windows.Media.Colors.Transparent);

            System.Drawing.Color back = GraphicUtils.ToDrawingColor(color);

            this.pdfViewer.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pdfViewer.LookAndFeel.SkinMaskColor = back;
            this.pdfViewer.LookAndFeel.SkinMaskColor2 = back;

            // This edits the PreviewBackground element of the default look-and-feel's Ribbon skin,
            // which is shared rather than owned by this viewer.
            DevExpress.Skins.SkinElement element = DevExpress.Skins.SkinManager.GetSkinElement(DevExpress.Skins.SkinProductId.Ribbon, DevExpress.LookAndFeel.UserLookAndFeel.Default, "PreviewBackground");
            element.Color.BackColor = back;
            element.Color.BackColor2 = back;

            this.canvas.Background = GraphicUtils.BrushFromColor(color);
            this.host.Background = GraphicUtils.BrushFromColor(color);
            this.host.Margin = new Thickness(0, 0, 0, 0);

            this.fromPageNumber = playlistItem.PlaylistItemTypeParam;
            this.toPageNumber = playlistItem.PlaylistItemTypeParam2;

            try
            {
                this.fileName = System.IO.Path.Combine(filesPath, playlistItem.FileName);

                this.pdfViewer.LoadDocument(this.fileName);
                this.pdfViewer.Visible = true;
                this.pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Hidden;

                // Non-public scroll properties are found by reflection. If either is missing,
                // SetValue on null throws, and the catch makes Open return false.
                var p = this.pdfViewer.GetType().GetProperty("HScroll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var v = this.pdfViewer.GetType().GetProperty("VScroll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                p.SetValue(this.pdfViewer, false);
                v.SetValue(this.pdfViewer, false);

                // A nonzero item time overrides the default, and the result is clamped to at least
                // 2 s. For example, 0 with a default of 1 gives 2, so 2000 ms per page.
                int time = defaultStaticDisplayTimeSec;

                if (playlistItem.StaticDisplayTimeSec != 0)
                    time = playlistItem.StaticDisplayTimeSec;

                if (time < 2)
                    time = 2;

                this.sleepTime = time * 1000;
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.Msg(ex.ToString());
                return false;
            }
        }

        public void Start()
        {
            LogWriter.Instance.Msg (this.region, this, "Start");
            this.isFinished = false;

            // Each Start creates a fresh timer. Stop sets the field to null.
            this.CurrentPageNumber = this.fromPageNumber > 0 ? this.fromPageNumber : 1;

            this.timer = new DispatcherTimer();
            this.timer.Tick += new EventHandler(OnTick);
            this.timer.Interval = TimeSpan.FromMilliseconds(this.sleepTime);
            this.timer.Start();
        }

        public bool AnimationSupported { get { return false; } }

        /// <summary>
        /// Stopping and restarting the timer restarts the interval, so each page gets a full
        /// sleepTime.
        /// </summary>
        void LoadNextPage()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
            }
            this.CurrentPageNumber++;
            if (this.timer != null)
            {
                this.timer.Start();
            }
        }

        public void OnTick(object sender, EventArgs e)
        {
            // After WasHidden closes the document, ticks return here without advancing or
            // finishing.
            if (!this.pdfViewer.IsDocumentOpened)
                return;

            // With 10 pages, a range of 2 to 4, and Start on page 2, ticks show 3, then 4. The
            // next tick sees 4 >= 4, stops and marks the surface finished.
            if (this.CurrentPageNumber >= this.pdfViewer.PageCount || (this.toPageNumber > 0 && this.CurrentPageNumber >= this.toPageNumber))
            {
                this.timer.Stop();
                this.isFinished = true;
                return;
            }

            this.LoadNextPage();
        }

        public void Stop()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
            }
            // Clearing the timer makes LoadNextPage's null checks skip it later.
            this.timer = null;
        }

        public void WasHidden()
        {
            this.pdfViewer.CloseDocument();

            this.pdfViewer.Visible = false;
        }
    }
}
