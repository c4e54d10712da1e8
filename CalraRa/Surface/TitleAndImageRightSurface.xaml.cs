/*
 * Shows a playlist item as a title, subtitle and description beside one side image, over an
 * optional animated background image that fills the canvas. The constructor registers the XAML
 * text boxes and rows with a SurfaceWithTextHelper built on the grid, and binds a
 * BackImageAnimator to the background image. Open then picks the layout data, places the image
 * left or right, prepares the helper, loads both images and fills in the text. Start only clears
 * the finished flag, Stop and WasHidden forward to the animator, and the size handler keeps the
 * grid and background sized to the canvas.
 */
using CalraRa.Animations;
using CalraRa.Surface.Helpers;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for TitleAndImageRightSurface.xaml
    /// </summary>
    public partial class TitleAndImageRightSurface : UserControl, ISurface
    {
        /// <summary>
        /// Shared empty array returned by SupportedExtensions; IsSupported matches on item type and
        /// parameter, not on file extension.
        /// </summary>
        private static string[] supExtensions = { };
        private bool isFinished;
        private int region;
        private BackImageAnimator backImageAnimator;
        
        private SurfaceWithTextHelper surfaceHelper;

        public TitleAndImageRightSurface(int region)
        {
            InitializeComponent();
            this.region = region;

            surfaceHelper = new SurfaceWithTextHelper(grid);

            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddSubTitleTextBox(textsubTitle);
            surfaceHelper.AddTitleRow(titlerow1);
            surfaceHelper.AddTitleRow(titlerow2);
            surfaceHelper.AddDescRow(descrow);
            surfaceHelper.AddDescTextBoxAllNotTitle();

            this.backImageAnimator = new BackImageAnimator(image);


        }

        #region ISurface

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Accepts both ImageRight and ImageLeft, and Open reads the same parameter to choose
            // the side, so one control serves both layouts.
            return (playlistItem.PlaylistItemType == PlaylistItemType.ImageAndTitle &&
                (playlistItem.PlaylistItemTypeParam == (int)ParamImageAndTitle.ImageRight || playlistItem.PlaylistItemTypeParam == (int)ParamImageAndTitle.ImageLeft));
            
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
            // The region defaults are replaced only when the item carries its own layout and has
            // UseThisInsteadDefaults set; otherwise the item's layout is ignored.
            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if(playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }

            if (playlistItem.PlaylistItemTypeParam == (int)ParamImageAndTitle.ImageLeft)
            {

                // ImageLeft puts the title and the image in column 0 at 40 stars and the
                // description in column 1 at 60 stars; for 1000 px shared by the two star columns,
                // that gives 400 px and 600 px.
                Grid.SetColumn(viewTitle, 0);
                Grid.SetColumn(viewDesc, 1);
                Grid.SetColumn(imageSide, 0);

                col1.Width = new GridLength(40, GridUnitType.Star);
                col2.Width = new GridLength(60, GridUnitType.Star);
            }
            else
            {
                // Any other accepted value stacks the title and description in column 0 at 60
                // stars and puts the image in column 1 at 40 stars.
                Grid.SetColumn(viewTitle, 0);
                Grid.SetColumn(viewDesc, 0);
                Grid.SetColumn(imageSide, 1);

                col1.Width = new GridLength(60, GridUnitType.Star);
                col2.Width = new GridLength(40, GridUnitType.Star);
            }

            // This runs before the try block, so an exception here reaches the caller instead of
            // being logged and turned into a false return.
            surfaceHelper.Prepare(textSurfaceLayoutData, System.Windows.TextAlignment.Left, this.mainCanv);



            try
            {
                // A null or empty background name skips the animator entirely and makes the
                // borders fully transparent.
                string backgroundImgFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName2, region, filesPath);
                if (!string.IsNullOrEmpty(backgroundImgFileName))
                {
                    string backgroundImgAbsoluteFileName = ConfigManager.Instance.FindFilePathOrRepo(backgroundImgFileName, region, filesPath);
                    // ZoomIn runs only when OpenImage reports success and the layout enables
                    // animations; the borders turn semi-transparent even if the open failed.
                    if (this.backImageAnimator.OpenImage(backgroundImgAbsoluteFileName, AspectRatioType.FILL, textSurfaceLayoutData.AutoBackground, mainCanv, textSurfaceLayoutData.BackgroundOpacity) && textSurfaceLayoutData.ImageAnimations)
                    {
                        this.backImageAnimator.ZoomIn();
                    }

                    surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
                }
                else
                {
                    surfaceHelper.SetBordersFullTransparent();
                }

                this.textTitle.Text = playlistItem.Title;
                this.textsubTitle.Text = playlistItem.SubTitle;
                this.textDesc.Text = playlistItem.Description;

                // Uses the same margin on all four sides, so a MainContentMargin of 12 leaves a 12
                // px gap around the side image.
                this.imageSide.Margin = new Thickness(playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin);
                string imgFileName = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);
                // The Uri constructor throws for a null or relative path; that exception, like any
                // other in this block, is logged and Open returns false.
                this.imageSide.Source = new BitmapImage(new System.Uri(imgFileName));

                this.surfaceHelper.SetImageRoundedCorners(this.imageSide, textSurfaceLayoutData.CornerRadius);

                surfaceHelper.DataIsSet(0);

                surfaceHelper.SetTitleHeightPercent(textSurfaceLayoutData.TitleHeight);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(region, this, ex);
            }

            return false;
        }

        /// <summary>
        /// Matches the grid width, the background image and the description width to the canvas,
        /// and passes the canvas height to the helper along with the region and the grid.
        /// </summary>
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.grid.Width = this.mainCanv.ActualWidth;
            this.surfaceHelper.SetGridWithMenuDistance(region, this.grid, this.mainCanv.ActualHeight);
       
            this.image.Width = this.mainCanv.ActualWidth;
            this.image.Height = this.mainCanv.ActualHeight;
            this.textDesc.Width = this.mainCanv.ActualWidth;
        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            isFinished = false;
        }

        public void Stop()
        {
            try
            {
                // Any exception from stopping the animator is caught and dropped, so Stop does not
                // throw.
                this.backImageAnimator.Stop();
            }
            catch (Exception ex)
            {
            }
        }

        public void WasHidden()
        {
            this.backImageAnimator.WasHidden();
        }       

        public string GetSpeechText
        {
            get
            {
                return "";
            }
        }

        public bool HasDuration { get { return false; } }

        public bool HasError { get { return false; } }

        /// <summary>
        /// Ignores both timecodes and returns the flag that Start cleared.
        /// </summary>
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }
        #endregion

        public bool HasAudio
        {
            get { return false; }
        }

        public bool IsStatic
        {
            get { return true; }
        }

        public bool AnimationSupported
        {
            get { return true; }
        }
    }
}
