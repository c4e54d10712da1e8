/*
 * Shows two images side by side in two grid columns for double-image playlist items. Open does all
 * the work: it picks the layout data, sets the column ratio from the item parameter, prepares the
 * text helper, sets the stretch mode, and loads the images named by FileName and FileName2. No
 * timer or animation is involved, so Start only resets the flag and Stop and WasHidden do nothing.
 */
using System;
using System.Windows;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using MibeFen.Logging;
using MibeFen.Config;
using IxriTo.Enums;

namespace CalraRa.Surface
{
    public partial class ImageDoubleSurface : System.Windows.Controls.UserControl, ISurface
    {
        private bool isFinished = false;
        private int region;
        /// <summary>
        /// Empty array: this surface claims no file extensions.
        /// </summary>
        private static string[] supExtensions = new string[0];

        private Helpers.SurfaceWithTextHelper surfaceHelper;

        public ImageDoubleSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            this.surfaceHelper = new Helpers.SurfaceWithTextHelper(this.grid);
            // Every text box on the grid is registered as a description box; no title box is
            // added.
            this.surfaceHelper.AddDescTextBoxAllNotTitle();
        }

        //*******************************************
        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Only the double-image item type is accepted.
            if (playlistItem.PlaylistItemType == PlaylistItemType.ImageDouble)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        //*******************************************
        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(this.region, this, "Open: " + playlistItem.Title);

            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(this.region); // get defaults
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }

            // The item parameter selects the column ratio; any value not listed below falls to
            // equal halves.
            ParamImageDouble paramImgDouble = (ParamImageDouble) playlistItem.PlaylistItemTypeParam;
            switch (paramImgDouble)
            {
                // Star widths 1 and 3 give the first column one quarter of the width; for example,
                // 800 pixels split into 200 and 600.
                case ParamImageDouble.Proportions25To75:
                    this.col1.Width = new GridLength(1, GridUnitType.Star);
                    this.col2.Width = new GridLength(3, GridUnitType.Star);
                    break;

                case ParamImageDouble.Proportions33To66:
                    this.col1.Width = new GridLength(1, GridUnitType.Star);
                    this.col2.Width = new GridLength(2, GridUnitType.Star);
                    break;

                case ParamImageDouble.Proportions66To33:
                    this.col1.Width = new GridLength(2, GridUnitType.Star);
                    this.col2.Width = new GridLength(1, GridUnitType.Star);
                    break;

                case ParamImageDouble.Proportions75To25:
                    this.col1.Width = new GridLength(3, GridUnitType.Star);
                    this.col2.Width = new GridLength(1, GridUnitType.Star);
                    break;

                default: // middle
                    this.col1.Width = new GridLength(1, GridUnitType.Star);
                    this.col2.Width = new GridLength(1, GridUnitType.Star);
                    break;
            }


            // Left alignment is fixed here, and no canvas is passed, unlike the text surface,
            // which passes its outer canvas.
            surfaceHelper.Prepare(textSurfaceLayoutData, System.Windows.TextAlignment.Left, null);
            try
            {
                // PROPORTIONAL letterboxes each image inside its column, UNIFORM_TO_FILL crops it to cover the
                // column, and anything else stretches it and distorts the aspect ratio.
                switch (textSurfaceLayoutData.AspectRatioType)
                {
                    case AspectRatioType.PROPORTIONAL:
                        this.image.Stretch = System.Windows.Media.Stretch.Uniform;
                        this.image2.Stretch = System.Windows.Media.Stretch.Uniform;
                        break;
                    case AspectRatioType.UNIFORM_TO_FILL:
                        this.image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        this.image2.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        break;
                    default:
                        this.image.Stretch = System.Windows.Media.Stretch.Fill;
                        this.image2.Stretch = System.Windows.Media.Stretch.Fill;
                        break;
                }

                // The item's MainContentMargin is applied on all four sides of both images.
                this.image.Margin = new Thickness(playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin);
                // The resolved path is wrapped in a Uri, which must be absolute; a bad path throws
                // here and Open returns false.
                this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath)));
                this.image2.Margin = new Thickness(playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin);
                this.image2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName2, region, filesPath)));

                // Runs only after both images are set, so the helper is told the data is ready
                // once the content is complete.
                surfaceHelper.DataIsSet(0);
                return true;
            }
            catch (Exception e)
            {
            }
            // Reached when any step in the try block throws; by then the first image may already
            // be loaded while the second is not.
            return false;
        }

        //*******************************************
        public void Start()
        {
            LogWriter.Instance.Msg(this.region, this, "Start");
            // Only resets the finished flag; no timer or animation is started.
            this.isFinished = false;
        }

        //*******************************************
        public void Stop()
        {
        }

        //*******************************************
        public void WasHidden()
        {
        }

        //*******************************************
        public bool HasDuration
        {
            get { return false; }
        }

        //*******************************************
        public string GetSpeechText
        {
            get { return ""; } // no speech
        }

        //*******************************************
        public bool HasError
        {
            get { return false; }
        }

        //*******************************************
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            // Ignores both timecodes and returns the flag, which only Start assigns, to false.
            return this.isFinished;
        }

        //*******************************************
        public bool HasAudio
        {
            get { return false; }
        }

        //*******************************************
        public bool IsStatic
        {
            // Static and without duration, so the surface gives no length of its own.
            get { return true; }
        }

        //*******************************************
        public bool AnimationSupported
        {
            get { return true; }
        }
    }
}
