/*
 * Shows a playlist item with a title, subtitle and description and one inner image, over an
 * optional animated background image that fills the canvas. The constructor registers the text
 * boxes and title rows with a SurfaceWithTextHelper built on the canvas, and attaches a
 * BackImageAnimator to the background image. Open picks the layout data, prepares the helper,
 * loads the background and the inner image, then sets the texts. Start clears the finished flag,
 * Stop and WasHidden forward to the animator, and the size handler keeps the canvas and background
 * sized to mainCanv.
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
    /// Interaction logic for TitleAndImageSurface.xaml
    /// </summary>
    public partial class TitleAndImageSurface : UserControl, ISurface
    {
        private static string[] supExtensions = { };
        private bool isFinished;
        private int region;

        private SurfaceWithTextHelper surfaceHelper;
        private BackImageAnimator backImageAnimator;

        public TitleAndImageSurface(int region)
        {
            InitializeComponent();
            this.region = region;

            // The helper works on the canvas element; unlike the side-image surface, no
            // description row is registered.
            surfaceHelper = new SurfaceWithTextHelper(canvas);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddSubTitleTextBox(textsubTitle);
            surfaceHelper.AddTitleRow(titlerow1);
            surfaceHelper.AddTitleRow(titlerow2);
            surfaceHelper.AddDescTextBoxAllNotTitle();

            this.backImageAnimator = new BackImageAnimator(image);
        }

        #region ISurface

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Accepts only the ImageCenter parameter of the ImageAndTitle type.
            return (playlistItem.PlaylistItemType == PlaylistItemType.ImageAndTitle &&
                playlistItem.PlaylistItemTypeParam == (int)ParamImageAndTitle.ImageCenter);
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath,int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);
            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
            {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }

            // The item's integer parameter, already limited by IsSupported to the ImageCenter
            // value, is cast straight to ParamText. This call sits outside the try block, so its
            // exceptions reach the caller.
            surfaceHelper.Prepare(textSurfaceLayoutData, (ParamText)playlistItem.PlaylistItemTypeParam, this.mainCanv);

      
            try
            {
                string backgroundImgFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName2, region, filesPath);
                if (!string.IsNullOrEmpty(backgroundImgFileName))
                {
                    string backgroundImgAbsoluteFileName = ConfigManager.Instance.FindFilePathOrRepo(backgroundImgFileName, region, filesPath);
                    // Zooms in only when the open succeeded and animations are enabled; the
                    // borders become semi-transparent whenever a background name exists.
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

                // Uses the same margin on all four sides; for example, a value of 8 gives an 8 px
                // gap around the inner image.
                this.imageInside.Margin = new Thickness(playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin, playlistItem.MainContentMargin);


                string imgFileName = ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath);
                // A null or relative path makes the Uri constructor throw, and the catch below
                // logs it and makes Open return false.
                this.imageInside.Source = new BitmapImage(new System.Uri(imgFileName));

                this.surfaceHelper.SetImageRoundedCorners(this.imageInside, textSurfaceLayoutData.CornerRadius);

                // No title height is set after the data here, unlike in the side-image surface.
                surfaceHelper.DataIsSet(0);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(region, this, ex);
            }

            return false;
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
                // Exceptions from the animator are swallowed, so Stop never fails.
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

        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas width and the background image size follow mainCanv, and the canvas
            // height goes to the helper together with the region.
            this.canvas.Width = this.mainCanv.ActualWidth;
            this.surfaceHelper.SetGridWithMenuDistance(region, this.canvas, this.mainCanv.ActualHeight);
            this.image.Width = this.mainCanv.ActualWidth;
            this.image.Height = this.mainCanv.ActualHeight;
        }

        public bool HasDuration { get { return false; } }

        public bool HasError { get { return false; } }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            // The timecodes are not used; this returns the flag that Start reset.
            return isFinished;
        }


        public string GetSpeechText
        {
            get
            {
                return "";
            }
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
