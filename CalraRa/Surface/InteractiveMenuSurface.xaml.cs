/*
 * Shows an interactive menu playlist item as a WPF control: a title, a subtitle, a description, a
 * grid of menu buttons and an optional background image. The constructor hands the XAML text boxes
 * and rows to SurfaceWithTextHelper, and builds InteractiveMenuHelper over the same grid and
 * BackImageAnimator over the image. Open fills all of these from the item, then moves the
 * description and sizes the rows according to the menu layout parameter. Start, Stop and WasHidden
 * update the finish flag or pass on to the animator, and canvas resizes keep the grid and image
 * matching the canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CalraRa.Surface.Helpers;
using IxriTo.XmlTypes;
using MibeFen.Config;
using MibeFen.Logging;
using IxriTo.XmlTypes.Layout;
using IxriTo.Enums;
using CalraRa.Animations;
using System.Web;

namespace CalraRa.Surface
{
    public partial class InteractiveMenuSurface : UserControl,ISurface
    {
        /// <summary>
        /// Owns the title, subtitle and description boxes and their rows, so Open and the resize
        /// handler go through it rather than setting those rows alone.
        /// </summary>
        SurfaceWithTextHelper surfaceHelper;
        InteractiveMenuHelper interactiveHelper;
        BackImageAnimator backImageAnimator;
        bool isFinished;
        /// <summary>
        /// Region number passed to every log message, config lookup and helper call, so each screen
        /// region uses its own settings.
        /// </summary>
        int region;

////////// CONSTRUCTORS ////////////////////////////////////////////////////////////////

        public InteractiveMenuSurface(int region)
        {
            InitializeComponent();
            this.region = region;
            surfaceHelper= new SurfaceWithTextHelper(grid);
            surfaceHelper.AddTitleTextBox(textTitle);
            surfaceHelper.AddSubTitleTextBox(textsubTitle);
            surfaceHelper.AddTitleRow(titlerow);
            surfaceHelper.AddTitleRow(titlesep);
            surfaceHelper.AddDescTextBox(textDesc);
            surfaceHelper.AddDescRow(descrow);

            interactiveHelper = new InteractiveMenuHelper(grid);
            backImageAnimator = new BackImageAnimator(image);
        }

////////// ISURFACE ////////////////////////////////////////////////////////////////////
        private static string[] supExtensions = new string[] { };
        public bool IsSupported(PlaylistItem playlistItem)
        {
            switch (playlistItem.PlaylistItemType)
            {
                case PlaylistItemType.InteractiveMenu:
                    {
                        // Only parameter values below Carousel are accepted as an InteractiveMenu layout;
                        // anything else goes to another surface.
                        if (playlistItem.PlaylistItemTypeParam < (int)ParamInteractiveMenu.Carousel)
                            return true;
                        return false;
                    }
                // Every item type other than InteractiveMenu is rejected, whatever its parameter.
                default:
                    return false;
            }
        }
        /// <summary>
        /// The list is empty because items are matched by type in IsSupported, not by file
        /// extension.
        /// </summary>
        public string[] SupportedExtensions()
        {
            return supExtensions;
        }
        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        { 
            try
            {
                LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title);

                // Starts from the region's default layout; the item's own layout replaces it only
                // when it exists and its UseThisInsteadDefaults flag is set.
                TextSurfaceLayoutData textLayout=ConfigManager.Instance.GetTextSurfaceLayoutData(region);
                if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
                    textLayout = playlistItem.textSurfaceLayoutData;

                // Only MENU_BUTTON entries reach the menu grid; if there are none, an empty list
                // is passed.
                List<InteractiveButtonData> intMenu = playlistItem.interactiveButtons.FindAll(n => n.ButtonType == InteractiveButtonType.MENU_BUTTON);
                interactiveHelper.PrepareMenuSurfaceGrid(intMenu, (ParamInteractiveMenu)playlistItem.PlaylistItemTypeParam, textLayout, region);

                surfaceHelper.Prepare(textLayout, System.Windows.TextAlignment.Center, mainCanv);

                LogWriter.Instance.Msg(region, this, "Open 2: " + playlistItem.Title);
                // An empty name means no background image, so the else branch makes the borders
                // fully transparent.
                string bfilename = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName,region,filesPath,true);
                if (!String.IsNullOrEmpty(bfilename))
                {
                    string path = ConfigManager.Instance.FindFilePathOrRepo(bfilename, region, filesPath);

                    // ZoomIn runs only when the image opened and ImageAnimations is on; the
                    // semi-transparent borders below are set even if opening failed.
                    if (backImageAnimator.OpenImage(path, AspectRatioType.FILL, textLayout.AutoBackground, mainCanv, textLayout.BackgroundOpacity, System.Windows.Media.Stretch.UniformToFill))                      
                        if (textLayout.ImageAnimations) backImageAnimator.ZoomIn();
                    surfaceHelper.SetBordersSemiTransparent(textLayout);
                }
                else
                {
                    surfaceHelper.SetBordersFullTransparent();
                }

                LogWriter.Instance.Msg(region, this, "Open 3: " + playlistItem.Title);
                textTitle.Text = playlistItem.Title;
                textsubTitle.Text = playlistItem.SubTitle;
                textDesc.Text = playlistItem.Description;
                surfaceHelper.DataIsSet(0);
                switch((ParamInteractiveMenu)(playlistItem.PlaylistItemTypeParam))
                {
                    // The description sits in column 1 beside the menu, from row 3 to the last
                    // row. For example, 6 row definitions give a span of 3, which covers rows 3 to
                    // 5. Its own row collapses to zero.
                    case ParamInteractiveMenu.Left1Col:
                        Grid.SetColumn(viewDesc, 1);
                        Grid.SetRow(viewDesc, 3);
                        Grid.SetRowSpan(viewDesc, grid.RowDefinitions.Count - 3);
                        Grid.SetColumnSpan(viewDesc, 1);
                        descrow.Height = new GridLength(0, GridUnitType.Pixel);
                        break;
                    // This is the mirror of Left1Col: the description moves to column 0.
                    case ParamInteractiveMenu.Right1Col:
                        Grid.SetColumn(viewDesc, 0);
                        Grid.SetRow(viewDesc, 3);
                        Grid.SetRowSpan(viewDesc, grid.RowDefinitions.Count - 3);
                        Grid.SetColumnSpan(viewDesc, 1);
                        descrow.Height = new GridLength(0, GridUnitType.Pixel);
                        break;
                    default:
                        {
                            // Here the description goes back to row 2 across all columns; WPF
                            // clamps the span of 100 to the real column count. The row gets 20
                            // star, or 0 when there is no text.
                            Grid.SetColumn(viewDesc, 0);
                            Grid.SetRow(viewDesc, 2);
                            Grid.SetRowSpan(viewDesc, 1);
                            Grid.SetColumnSpan(viewDesc, 100);
                            if (String.IsNullOrEmpty(textDesc.Text))
                                descrow.Height = new GridLength(0, GridUnitType.Pixel);
                            else descrow.Height = new GridLength(20, GridUnitType.Star);
                            break;
                        }
                }

                // The star heights share a total of 100. With no title, the menu gets 100 minus
                // the description row, for example 100 - 20 = 80. With a title whose TitleHeight
                // is 15, the menu gets 85, and the description row is not subtracted.
                if (String.IsNullOrEmpty(textTitle.Text))
                {
                    titlerow.Height = new GridLength(0);
                    menurow.Height = new GridLength(100 - descrow.Height.Value, GridUnitType.Star);
                }
                else
                {
                    titlerow.Height = new GridLength(textLayout.TitleHeight, GridUnitType.Star);
                    menurow.Height = new GridLength(100 - titlerow.Height.Value, GridUnitType.Star);
                }

                return true;
            }
            catch (Exception ex)
            {LogWriter.Instance.ExceptionLog(this.region.ToString()+" "+this.Name, ex);}

            // This line is reached only after an exception has been logged with the region and
            // control name.
            return false;

        }

        public void Start()
        {
            LogWriter.Instance.Msg(region, this, "Start");
            isFinished = false;
        }

        public void Stop()
        {
            backImageAnimator.Stop();
        }

        public void WasHidden() {backImageAnimator.WasHidden();}

        /// <summary>
        /// The surface is static, with no duration, audio or speech, so any play time is set by the
        /// caller.
        /// </summary>
        public bool HasDuration {get { return false; }}
        public string GetSpeechText { get { return ""; } }
        public bool HasError {get { return false; }}
        public bool IsFinished(ulong lastPlayTC, ulong currentTC) { return isFinished; }
        public bool HasAudio { get { return false; } }
        public bool IsStatic { get { return true; } }
        public bool AnimationSupported { get { return true; } }

        /// <summary>
        /// Keeps the grid width and the image size equal to the canvas, and passes the canvas
        /// height to the helper so the menu spacing is recalculated.
        /// </summary>
        private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            grid.Width = mainCanv.ActualWidth;
            surfaceHelper.SetGridWithMenuDistance(region, grid, mainCanv.ActualHeight);
            image.Width = mainCanv.ActualWidth;
            image.Height = mainCanv.ActualHeight;
        }
    }
}
