/*
 * Shows a still image for one playlist item, with title and description text laid over it. The
 * constructor ties a text helper to the canvas and an animator to the image. Open picks the text
 * layout, prepares the text, then loads the image through the animator and may start its
 * animation. Start makes the image visible, and Stop halts the animator. Nothing here sets
 * isFinished to true, so IsFinished stays false once Start has run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using MibeFen;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using CalraRa.Animations;
using CalraRa.Surface.Helpers;
using IxriTo;
using IxriTo.XmlTypes.Layout;


namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for ImageSurface.xaml
    /// </summary>
    public partial class ImageSurface : UserControl, ISurface
    {

        int region;
        bool isFinished;
        bool hasError;

        SurfaceWithTextHelper surfaceHelper;
        BackImageAnimator backImageAnimator;


        /// <summary>
        /// Entries are compared against lowercase extensions with the dot removed, as IsSupported
        /// builds them.
        /// </summary>
        static string[] supExtensions = Constants.ImageSurfaceExtensions;


        public ImageSurface(int region)
        {
            InitializeComponent();
            this.region = region;

            surfaceHelper = new SurfaceWithTextHelper(canvas);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddDescTextBoxAllNotTitle();

            backImageAnimator = new BackImageAnimator(image);
        }

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // Both the item type and the extension must match. For example, "photo.JPG" gives
            // ".JPG", then "jpg", which is looked up in supExtensions.
            return     (playlistItem.PlaylistItemType == PlaylistItemType.Image
                          &&  supExtensions.Contains(System.IO.Path.GetExtension(playlistItem.FileName).ToLower().Replace(".","")))
                      ;
        }
        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.FileName, false);

            hasError = false;

            TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);

            // The item's own layout replaces the region defaults only when its
            // UseThisInsteadDefaults flag is set. Otherwise the region's layout is used, even when
            // the item carries one.
            if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults) {
                textSurfaceLayoutData = playlistItem.textSurfaceLayoutData;
            }

            // The parameter cast and the text preparation run outside the try block, so an
            // exception here reaches the caller and leaves hasError false.
            surfaceHelper.Prepare(textSurfaceLayoutData, (ParamImage)playlistItem.PlaylistItemTypeParam, playlistItem.Title, playlistItem.Description, mainCanv);
            surfaceHelper.SetBordersSemiTransparent(textSurfaceLayoutData);
            surfaceHelper.DataIsSet(0);

            try
            {
                // If OpenImage returns false, control falls through to return false with hasError
                // still false. Only an exception sets the error flag.
                if (backImageAnimator.OpenImage(ConfigManager.Instance.FindFilePathOrRepo(playlistItem.FileName, region, filesPath), textSurfaceLayoutData.AspectRatioType, textSurfaceLayoutData.AutoBackground, mainCanv, opacity : 100))
                {
                    if (textSurfaceLayoutData.ImageAnimations)
                    {
                        backImageAnimator.RunAnimationImage(textSurfaceLayoutData.ImageAnimationsV2);
                    }
                    return true;
                }
                
            }
            catch (Exception excp)
            {
                hasError = true;
                LogWriter.Instance.ExceptionLog(this.region,this, excp);
            }

            return false;
        }

        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the width is copied here. The helper below sets the text grid from the main
            // canvas height and the region's menu distance.
            canvas.Width = mainCanv.ActualWidth;

            {
                surfaceHelper.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);
            }

            // Canvas_SizeChanged also sizes the image, to the inner canvas. The handler that runs
            // last sets the final size.
            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;


        }



        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start", false);

            isFinished = false;
            ShowMediaElement();

        }




        public void Stop()
        {
            LogWriter.Instance.Msg(region, this, "Stop", false);

            // HasError reads false after Stop, even if the last Open failed.
            hasError = false;
            try
            {

                backImageAnimator.Stop();

            }
            catch (Exception)
            {
            }
        }

        public void WasHidden()
        {
            backImageAnimator.WasHidden();

        }

        /// <summary>
        /// The surface reports no duration and IsStatic is true, while IsFinished stays false, so
        /// how long the image stays on screen is left to the caller.
        /// </summary>
        public bool HasDuration
        {
            get
            {
                return false;
            }
        }

        public string GetSpeechText
        {
            get
            {
                return "";
            }
        }

        public bool HasError
        {
            get
            {
                return hasError;
            }
        }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        private void ShowBitmap()
        {
            image.Opacity = 1;
        }

        private void ShowMediaElement()
        {
            image.Opacity = 1;
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            image.Width = canvas.ActualWidth;
            image.Height = canvas.ActualHeight;
        }

        public bool HasAudio
        {
            get
            {
                return false;
            }
        }

        public bool IsStatic
        {
            get
            {
                return true;
            }
        }

        public bool AnimationSupported
        {
            get
            {
                return true;
            }
        }

    }
}
