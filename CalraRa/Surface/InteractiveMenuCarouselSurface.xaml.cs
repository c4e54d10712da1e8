/*
 * Shows an interactive-menu playlist item as a Syncfusion carousel of menu buttons, with a title,
 * subtitle, description and an optional animated background image. Open resolves the layout: the
 * item's own layout wins when it says UseThisInsteadDefaults. It then fills the carousel through
 * InteractiveMenuHelper, restores the selection, prepares text and background, and sizes the grid
 * rows. Previous and Next buttons move the selection, wrapping only when looping is enabled. The
 * surface is static with no duration. It finishes only through its isFinished flag, and Stop and
 * WasHidden just forward to the background animator.
 */
using IxriTo.Enums;
using IxriTo.XmlTypes;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Shared;
using MibeFen.Logging;
using IxriTo.XmlTypes.Layout;
using MibeFen.Config;
using MibeFen.Utils;
using MibeFen.ArtNet;
using CalraRa.Surface.Helpers;
using CalraRa.Utils;
using CalraRa.Animations;

namespace CalraRa.Surface
{
    public partial class InteractiveMenuCarouselSurface : UserControl, ISurface
    {
        /// <summary>
        /// Empty on purpose of the interface contract: this surface is chosen by item type, never
        /// by file extension.
        /// </summary>
        private static string[] supExtensions = new string[] { };
        private SurfaceWithTextHelper surfaceHelper;
        private InteractiveMenuHelper interactiveHelper;
        private BackImageAnimator backImageAnimator = null;

        bool isFinished = false;
        int region;

        public InteractiveMenuCarouselSurface(int region)
        {
            InitializeComponent();
            this.region = region;

            // Text boxes and rows are registered here once. Open's later Prepare, DataIsSet and
            // border calls act on this registered set.
            this.surfaceHelper = new SurfaceWithTextHelper(this.grid);
            this.surfaceHelper.AddTitleTextBox(textTitle);
            this.surfaceHelper.AddSubTitleTextBox(textsubTitle);
            this.surfaceHelper.AddTitleRow(titlerow);
            this.surfaceHelper.AddTitleRow(titlesep);
            this.surfaceHelper.AddDescTextBox(textDesc);
            this.surfaceHelper.AddDescRow(descrow);
            this.interactiveHelper = new InteractiveMenuHelper(this.grid);

            this.backImageAnimator = new BackImageAnimator(this.image);
        }

        public bool IsSupported(PlaylistItem playlistItem)
        {
            PlaylistItemType type = playlistItem.PlaylistItemType;
            if (type == PlaylistItemType.InteractiveMenu)
            {
                // Compares the raw integer parameter with Carousel, so every enum value numbered
                // at or above Carousel is accepted.
                if (playlistItem.PlaylistItemTypeParam >= (int)ParamInteractiveMenu.Carousel)
                {
                    return true;
                }
            }
            return false;
        }

        public string[] SupportedExtensions()
        {
            return supExtensions;
        }

        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            LogWriter.Instance.Msg (this.region, this, "Open: " + playlistItem.Title);
            TextSurfaceLayoutData layout = ConfigManager.Instance.GetTextSurfaceLayoutData(this.region);
            if (playlistItem.textSurfaceLayoutData != null)
            {
                if (playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                {
                    layout = playlistItem.textSurfaceLayoutData;
                }
            }
            // Only MENU_BUTTON entries become carousel items.
            var interactiveButtonsFlow = playlistItem.interactiveButtons.FindAll(n => n.ButtonType == InteractiveButtonType.MENU_BUTTON);
            // The carousel is filled before the selection is restored, so the range check below
            // uses the new item count.
            this.interactiveHelper.PrepareMenuSurfaceCarousel (interactiveButtonsFlow, (ParamInteractiveMenu)playlistItem.PlaylistItemTypeParam, layout, this.region, this.carousel);
            // A saved index outside the new items falls back to 0. For example, -1, or 5 with 3
            // items.
            if (playlistItem.selectedIndex > -1 && playlistItem.selectedIndex < this.carousel.Items.Count)
            {
                this.carousel.SelectedIndex = playlistItem.selectedIndex;
            }
            else
            {
                this.carousel.SelectedIndex = 0;
            }
            this.surfaceHelper.Prepare (layout, System.Windows.TextAlignment.Center, this.mainCanv);
            // Border transparency follows the background. It is semi-transparent when a background
            // file was found and fully transparent otherwise. ZoomIn runs only if the image opened
            // and the layout enables animations.
            string backFile = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, this.region, filesPath, true);
            if (!string.IsNullOrEmpty(backFile))
            {
                string backFilePath = ConfigManager.Instance.FindFilePathOrRepo(backFile, this.region, filesPath);
                if (this.backImageAnimator.OpenImage(backFilePath, AspectRatioType.FILL, layout.AutoBackground, this.mainCanv, layout.BackgroundOpacity, Stretch.UniformToFill))
                {
                    if (layout.ImageAnimations)
                    {
                        this.backImageAnimator.ZoomIn();
                    }
                }
                this.surfaceHelper.SetBordersSemiTransparent(layout);
            }
            else
            {
                this.surfaceHelper.SetBordersFullTransparent ();
            }

            // Only the text, looping and row steps are guarded. A failure is logged and Open
            // returns false.
            try
            {
                textTitle.Text = playlistItem.Title;
                textsubTitle.Text = playlistItem.SubTitle;
                textDesc.Text = playlistItem.Description;

                this.carousel.VisualMode = Syncfusion.Windows.Shared.VisualMode.CustomPath;

                var playParam = (ParamInteractiveMenu)playlistItem.PlaylistItemTypeParam;
                // Only CarouselLoop turns looping on. The button handlers read EnableLooping to
                // decide whether to wrap.
                if (playParam == ParamInteractiveMenu.CarouselLoop)
                {
                    this.carousel.EnableLooping = true;
                }
                else
                {
                    this.carousel.EnableLooping = false;
                }

                this.surfaceHelper.DataIsSet(0);

                // Every parameter value takes this one branch. The description view goes in row 2,
                // spanning all columns.
                switch ((ParamInteractiveMenu)playlistItem.PlaylistItemTypeParam)
                {
                    default:
                        {
                            Grid.SetColumn(this.viewDesc, 0);
                            Grid.SetRow(this.viewDesc, 2);
                            Grid.SetRowSpan(this.viewDesc, 1);
                            Grid.SetColumnSpan(this.viewDesc, 100);
                            // An empty description collapses its row to 0 px. Otherwise the row
                            // takes 20 star units.
                            if (string.IsNullOrEmpty (textDesc.Text)) 
                                descrow.Height = new GridLength(0, GridUnitType.Pixel);
                            else
                                descrow.Height = new GridLength(20, GridUnitType.Star);
                            break;
                        }
                }

                // Star sizing on a 100 scale. With no title and a description, the menu row gets
                // 100 - 20 = 80*. With TitleHeight 15, the title row gets 15* and the menu row
                // 85*. A 0 px description row has Value 0, so the menu row gets 100*.
                if (string.IsNullOrEmpty(textTitle.Text)) 
                {
                    titlerow.Height = new GridLength(0);
                    menurow.Height = new GridLength(100 - descrow.Height.Value, GridUnitType.Star);
                }
                else
                {
                    titlerow.Height = new GridLength(layout.TitleHeight, GridUnitType.Star);
                    menurow.Height = new GridLength(100 - titlerow.Height.Value, GridUnitType.Star);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(this.region.ToString() + " " + this.Name, ex);
            }
            return false;
        }

        /// <summary>
        /// The click sound plays before the empty check, so it sounds even with no items. With 4
        /// items at index 0, looping moves to 3; without looping the index stays at 0.
        /// </summary>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigManager.Instance.GetCurrentLayoutData().PlayClickSound)
            {
                SpeechSynthesis.Instance.PlayWav(ConfigManager.Instance.GetButtonClickFileName ());
            }

            if (this.carousel.Items.Count == 0)
                return;

            if (this.carousel.SelectedIndex > 0)
            {
                this.carousel.SelectedIndex--;
            }
            else
            {
                if (this.carousel.EnableLooping)
                {
                    this.carousel.SelectedIndex = this.carousel.Items.Count-1;
                }
            }
        }

        /// <summary>
        /// Mirror of Previous. At the last index, looping wraps to 0 and otherwise the selection
        /// stays.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigManager.Instance.GetCurrentLayoutData().PlayClickSound)
            {
                SpeechSynthesis.Instance.PlayWav(ConfigManager.Instance.GetButtonClickFileName());
            }

            if (this.carousel.Items.Count == 0)
                return;

            if (this.carousel.SelectedIndex < this.carousel.Items.Count-1)
            {
                this.carousel.SelectedIndex++;
            }
            else
            {
                if (this.carousel.EnableLooping)
                {
                    this.carousel.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Clears the flag that IsFinished reports. The timecode arguments there are ignored.
        /// </summary>
        public void Start()
        {
            LogWriter.Instance.Msg (this.region, this, "Start");
            this.isFinished = false;
        }

        public void Stop()
        {
            this.backImageAnimator.Stop();
        }

        public void WasHidden()
        {
            this.backImageAnimator.WasHidden();
        }

        public bool HasDuration { get { return false; } }

        public string GetSpeechText { get { return ""; } }

        public bool HasError { get { return false; } }

        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return this.isFinished;
        }

        public bool HasAudio { get { return false; } }

        public bool IsStatic { get { return true; } }

        public bool AnimationSupported { get { return true; } }

        /// <summary>
        /// Keeps the grid and background image matching the canvas. The menu spacing is recomputed
        /// from the new height.
        /// </summary>
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.grid.Width = mainCanv.ActualWidth;
            this.surfaceHelper.SetGridWithMenuDistance (this.region, this.grid, mainCanv.ActualHeight);

            this.image.Width = this.mainCanv.ActualWidth;
            this.image.Height = this.mainCanv.ActualHeight;
        }
    }
}
