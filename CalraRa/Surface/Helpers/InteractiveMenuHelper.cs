/*
 * Builds WPF button elements from lists of InteractiveButtonData and places them on a canvas, a
 * grid or a carousel, then turns a tap on any of them into a call on the region's surface manager.
 * Each Prepare entry point first stores the button list, layout data and region in fields, because
 * the builders read layoutData and region and ButtonMouseDown maps a border's Tag back to an index
 * in that stored list. CreateButton picks one of three border builders, and each builder ends with
 * PrepareBorder and PrepareViewbox for the shared styling. A tap records the chosen entry and
 * starts a 600 ms border colour animation; the entry is handed to the surface manager only when
 * that animation completes.
 */
using MibeFen;
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Layout;
using CalraRa.Utils;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;


namespace CalraRa.Surface.Helpers
{
    /// <summary>
    /// One instance keeps a single buttons list, so the most recent Prepare call decides which
    /// entry a border's Tag index refers to, including for borders built by earlier calls.
    /// </summary>
    class InteractiveMenuHelper
    {
        /// <summary>
        /// Border thickness in pixels. The builders subtract it twice from each side of the clip
        /// rectangle, so a 200x80 button gets a 192x72 clip that sits inside the border.
        /// </summary>
        private static int BUTTON_THICKNESS = 4;
        /// <summary>
        /// Opacity of an icon or title at rest. animationCompleted restores it after a click.
        /// </summary>
        private static double ELEMENTS_OPACITY_NORMAL = 0.8;
        /// <summary>
        /// Opacity of an icon or title while its button's click animation runs.
        /// </summary>
        private static double ELEMENTS_OPACITY_CLICKED = 1.0;

        /// <summary>
        /// Grid filled by PrepareMainMenuButtons and PrepareMenuSurfaceGrid. Only the one-argument
        /// constructor sets it, so those two methods need an instance built with that constructor.
        /// </summary>
        private Grid grid;

        private Carousel carousel;
        /// <summary>
        /// Entries whose indices match the Tag of each built element. Each Prepare call replaces
        /// this list.
        /// </summary>
        private List<InteractiveButtonData> buttons;
        /// <summary>
        /// Region number used to resolve image paths, to look up playlist items and to find the
        /// surface manager that receives clicks.
        /// </summary>
        private int region;
        private TextSurfaceLayoutData layoutData;
        /// <summary>
        /// Entry chosen by the last accepted tap. It is held until animationCompleted passes it on.
        /// </summary>
        private InteractiveButtonData buttonClickedData;

        /// <summary>
        /// Elements that PreparePositionButtons added to its canvas. The next call removes exactly
        /// these and leaves any other canvas children in place.
        /// </summary>
        private List<FrameworkElement> positionButtonsView = new List<FrameworkElement>();

        /// <summary>
        /// Leaves grid null, so only the canvas and carousel methods can be used on an instance
        /// made this way.
        /// </summary>
        public InteractiveMenuHelper()
        {
        }

        public InteractiveMenuHelper(Grid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The builders, PrepareBorder and PrepareTextBlock all read layoutData, so it must be set
        /// here or by a Prepare call before any of them runs.
        /// </summary>
        public void SetLayout(TextSurfaceLayoutData layoutData)
        {
            this.layoutData = layoutData;
        }

        /// <summary>
        /// Builds an image tile. A grid clipped to a rounded rectangle is filled with the button
        /// image using UniformToFill, so the image is cropped rather than letterboxed. When a title
        /// exists, a half-transparent black strip covers the bottom fifth, with the title centred
        /// over it.
        /// </summary>
        private Border CreateButtonImgAndTitle(InteractiveButtonData buttonData, int width, int height)
        {
            var background = MibeFen.Utils.GraphicUtils.ColorFromString(this.layoutData.ButtonBackColor, Colors.Green);

            Border border = new Border()
            {
                CornerRadius = new CornerRadius(this.layoutData.ButtonCornerRadius)
            };
            border.MouseDown += ButtonMouseDown;

            Grid grid = new Grid();
            // Giving the clip the same radii as the border's corner radius rounds the image
            // corners to match the border.
            var geometry = new RectangleGeometry { Rect = new System.Windows.Rect(0, 0, width - (2 * BUTTON_THICKNESS), height - (2 * BUTTON_THICKNESS)), RadiusX = this.layoutData.ButtonCornerRadius, RadiusY = this.layoutData.ButtonCornerRadius };
            grid.Clip = geometry;
            border.Child = grid;

            // The image is used only when its name resolves to an existing file in the region's
            // repository. Otherwise the tile shows just the background that PrepareBorder sets.
            if (GetFileNameFromRes(buttonData.Image, out string fileName))
            {
                // If a file exists but cannot be loaded as a bitmap, the tile is left without a
                // picture and the rest of the menu is still built.
                try
                {
                    ImageBrush backgroundBrush = new ImageBrush()
                    {
                        ImageSource = GraphicUtils.BitmapFromUri(new Uri(@fileName)),
                        Stretch = Stretch.UniformToFill
                    };
                    grid.Background = backgroundBrush;
                }
                catch (Exception)
                {
                    //Do nothing here
                }
            }

            // The strip's height is a fifth of the button height, so a 100-pixel tile gets a
            // 20-pixel strip.
            if (!string.IsNullOrEmpty(buttonData.Title))
            {
                //Add rectangle overlay
                Rectangle overlay = new Rectangle()
                {
                    Fill = System.Windows.Media.Brushes.Black,
                    Opacity = 0.5,
                    Height = height * 0.2,
                    VerticalAlignment = VerticalAlignment.Bottom
                };
                grid.Children.Add(overlay);

                // The Viewbox scales the title to fit the tile. PrepareViewbox then restyles the
                // text block, and the white foreground set below is replaced by ButtonTextColor
                // there.
                Viewbox viewboxButton = new Viewbox();
                StackPanel stack = new StackPanel();
                viewboxButton.Child = stack;

                TextBlock block = new TextBlock
                {
                    Text = buttonData.Title,
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Margin = new Thickness(10)
                };
                stack.Children.Add(block);
                grid.Children.Add(viewboxButton);
                PrepareViewbox(viewboxButton, 0, 0);
                viewboxButton.HorizontalAlignment = HorizontalAlignment.Center;
                viewboxButton.VerticalAlignment = VerticalAlignment.Bottom;
            }

            // PrepareBorder adds the background and the transparent border brush that
            // ClickAnimation later animates. It also subscribes the tap handler.
            PrepareBorder(border);

            border.Width = width;
            border.Height = height;

            return border;
        }

        /// <summary>
        /// Builds a text-only button. The stack panel is given the button's width, so the title
        /// wraps within that width before the Viewbox scales it. With no title the Viewbox stays
        /// empty and the result is a plain styled rectangle.
        /// </summary>
        private Border CreateButtonWithTitle(InteractiveButtonData buttonData, int width, int height)
        {
            Border border = new Border();

            Viewbox viewboxButton = new Viewbox();
            border.Child = viewboxButton;

            if (!string.IsNullOrEmpty(buttonData.Title))
            {
                StackPanel stack = new StackPanel();
                stack.Orientation = Orientation.Vertical;
                stack.Width = width;
                viewboxButton.Child = stack;

                TextBlock block = new TextBlock();
                block.Text = buttonData.Title;
                stack.Children.Add(block);
            }
            // This builder adds no tap handler of its own; the one added in PrepareBorder is its
            // only subscription. Because the border's child is a Viewbox, PrepareBorder also
            // styles the title here.
            PrepareBorder(border);

            border.Width = width;
            border.Height = height;

            return border;
        }

        /// <summary>
        /// Builds a navigation or rating button as a two-column grid: the icon sits in an
        /// auto-width column on the left and the title fills the remaining star column. Both start
        /// at ELEMENTS_OPACITY_NORMAL so that ClickAnimation can raise them to full opacity.
        /// </summary>
        private Border CreateMenuButton(InteractiveButtonData buttonData, int width, int height)
        {
            var background = MibeFen.Utils.GraphicUtils.ColorFromString(this.layoutData.ButtonBackColor, Colors.Green);

            Border border = new Border()
            {
                CornerRadius = new CornerRadius(this.layoutData.ButtonCornerRadius)
            };
            border.MouseDown += ButtonMouseDown;

            Grid grid = new Grid();
            // The auto column takes the icon's width. When no icon is added, the column has no
            // content and collapses, so the title gets the whole width.
            var iconColumn = new ColumnDefinition() { Width = GridLength.Auto };
            grid.ColumnDefinitions.Add(iconColumn);
            var titleColumn = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            grid.ColumnDefinitions.Add(titleColumn);
            var geometry = new RectangleGeometry { Rect = new System.Windows.Rect(0, 0, width - (2 * BUTTON_THICKNESS), height - (2 * BUTTON_THICKNESS)), RadiusX = this.layoutData.ButtonCornerRadius, RadiusY = this.layoutData.ButtonCornerRadius };
            grid.Clip = geometry;
            border.Child = grid;

            // Uses the same lookup rule as the image tile. A missing or unreadable icon leaves
            // column 0 empty.
            if (GetFileNameFromRes(buttonData.Image, out string fileName))
            {
                try
                {
                    Image image = new Image
                    {
                        Source = GraphicUtils.BitmapFromUri(new Uri(@fileName)),
                        Stretch = Stretch.Uniform,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(10)
                    };

                    image.Opacity = ELEMENTS_OPACITY_NORMAL;

                    Grid.SetColumn(image, 0);
                    grid.Children.Add(image);
                }
                catch (Exception)
                {
                    //Do nothing here
                }
            }

            if (!string.IsNullOrEmpty(buttonData.Title))
            {
                Viewbox viewboxButton = new Viewbox();
                StackPanel stack = new StackPanel();
                viewboxButton.Child = stack;

                TextBlock block = new TextBlock
                {
                    Text = buttonData.Title,
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 16,
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5)
                };

                block.Opacity = ELEMENTS_OPACITY_NORMAL;

                stack.Children.Add(block);

                // The title sits in column 1, centred in the space to the right of the icon.
                Grid.SetColumn(viewboxButton, 1);
                grid.Children.Add(viewboxButton);
                PrepareViewbox(viewboxButton, 0, 0);
                viewboxButton.HorizontalAlignment = HorizontalAlignment.Center;
                viewboxButton.VerticalAlignment = VerticalAlignment.Center;
            }

            PrepareBorder(border);

            border.Width = width;
            border.Height = height;

            return border;
        }

        /// <summary>
        /// Combines the region's repository path with the image name and reports whether that file
        /// exists. Callers read fileName only when the result is true. Path.Combine returns an
        /// absolute image path unchanged. The lookup depends on region, which must already be set
        /// by a Prepare call.
        /// </summary>
        private bool GetFileNameFromRes(string image, out string fileName)
        {
            fileName = "";
            if (!string.IsNullOrEmpty(image))
            {
                fileName = System.IO.Path.Combine(ConfigManager.Instance.GetRepositoryPath(this.region), image);
                if (File.Exists(fileName))
                {
                    return true;
                }
            }

            return false;
        }

        private FrameworkElement CreateButton(InteractiveButtonData buttonData, bool isCarousel)
        {
            // The button's own size wins when it is positive; otherwise the carousel or normal
            // size from the layout is used. For example, Width 0, isCarousel false and ButtonWidth
            // 180 gives 180. Every caller in this class passes false.
            int width = buttonData.Width > 0 ? buttonData.Width : isCarousel ? this.layoutData.CarouselButtonWidth : this.layoutData.ButtonWidth;
            int height = buttonData.Height > 0 ? buttonData.Height : isCarousel ? this.layoutData.CarouselButtonHeight : this.layoutData.ButtonHeight;

            // The 10-pixel floor keeps the clip rectangle, which is the size minus 8, from getting
            // a negative size when the configured sizes are zero or negative.
            width = Math.Max(10, width);
            height = Math.Max(10, height);

            // Navigation, show and rating buttons use the side-by-side icon-and-text layout. Every
            // other type, including MENU_BUTTON, becomes an image tile if it names an image, and a
            // text-only button otherwise.
            switch (buttonData.ButtonType)
            {
                case InteractiveButtonType.NEXT_BUTTON:
                case InteractiveButtonType.HOME_BUTTON:
                case InteractiveButtonType.PREV_BUTTON:
                case InteractiveButtonType.LIKE_BUTTON:
                case InteractiveButtonType.DISLIKE_BUTTON:
                    return CreateMenuButton(buttonData, width, height);
                case InteractiveButtonType.POSITION_BUTTON:
                default:
                    if (!string.IsNullOrEmpty(buttonData.Image))
                    {
                        return CreateButtonImgAndTitle(buttonData, width, height);
                    }
                    else
                    {
                        return CreateButtonWithTitle(buttonData, width, height);
                    }
            }
        }

        /// <summary>
        /// Places each button at absolute canvas coordinates, measured from the corner its
        /// AlignmentCorner names. ActualWidth and ActualHeight are 0 until the canvas has been laid
        /// out, so right and bottom placements depend on the canvas having been laid out first.
        /// </summary>
        public void PreparePositionButtons(Canvas canvas, List<InteractiveButtonData> buttons, TextSurfaceLayoutData layoutData, int region)
        {
            //Clean current buttons
            for (int i = 0; i < this.positionButtonsView.Count; i++)
            {
                canvas.Children.Remove(this.positionButtonsView[i]);
            }
            this.positionButtonsView.Clear();

            // These fields are stored before any element is built, because CreateButton's builders
            // read layoutData and region.
            this.buttons = buttons;
            this.layoutData = layoutData;
            this.region = region;

            for (int i = 0; i < buttons.Count; i++)
            {
                InteractiveButtonData buttonData = buttons[i];
                // The Tag set next is an index into this.buttons, which ButtonMouseDown reads on a
                // tap.
                FrameworkElement element = CreateButton(buttonData, false);
                //Store button in order to click it later
                element.Tag = i;

                // The size is reapplied without the 10-pixel floor. When both the button's size
                // and the layout's size are zero or less, the element keeps the floored size that
                // the builder gave it.
                if (buttonData.Width > 0)
                {
                    element.Width = buttonData.Width;
                }
                else if (layoutData.ButtonWidth > 0)
                {
                    element.Width = layoutData.ButtonWidth;
                }
                if (buttonData.Height > 0)
                {
                    element.Height = buttonData.Height;
                }
                else if (layoutData.ButtonHeight > 0)
                {
                    element.Height = layoutData.ButtonHeight;
                }

                canvas.Children.Add(element);

                //Locate button
                int left = 10;
                int top = 10;
                // Offsets from the right or bottom subtract the layout's button size rather than
                // the element's own size. For example, a canvas 1920 wide with ButtonWidth 200 and
                // MarginX 20 in RIGHT_TOP gives left = 1920 - 200 - 20 = 1700.
                switch (buttonData.AlignmentCorner)
                {
                    case AlignmentCorner.LEFT_BOTTOM:
                        left = buttonData.MarginX;
                        top = (int)(canvas.ActualHeight - layoutData.ButtonHeight - buttonData.MarginY);
                        break;
                    case AlignmentCorner.RIGHT_TOP:
                        left = (int)(canvas.ActualWidth - layoutData.ButtonWidth - buttonData.MarginX);
                        top = buttonData.MarginY;
                        break;
                    case AlignmentCorner.RIGHT_BOTTOM:
                        left = (int)(canvas.ActualWidth - layoutData.ButtonWidth - buttonData.MarginX);
                        top = (int)(canvas.ActualHeight - layoutData.ButtonHeight - buttonData.MarginY);
                        break;
                    case AlignmentCorner.LEFT_TOP:
                    default:
                        left = buttonData.MarginX;
                        top = buttonData.MarginY;
                        break;
                }

                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);

                positionButtonsView.Add(element);
            }
        }

        /// <summary>
        /// Puts the buttons into the constructor's grid, using MarginX as the column index and
        /// MarginY as the row index, not as pixels. No row or column definitions are added here.
        /// WPF places an index past the last definition in the last row or column.
        /// </summary>
        public void PrepareMainMenuButtons(List<InteractiveButtonData> buttons, TextSurfaceLayoutData layoutData, int region)
        {
            this.buttons = buttons;
            this.region = region;
            this.layoutData = layoutData;

            //Remove current buttons
            for (int i = this.grid.Children.Count - 1; i >= 0; i--)
            {
                if (this.grid.Children[i] is FrameworkElement)
                {
                    this.grid.Children.RemoveAt(i);
                }
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                InteractiveButtonData buttonData = buttons[i];
                FrameworkElement element = CreateButton(buttonData, false);
                //Store button in order to click it later
                element.Tag = i;
                Grid.SetColumn(element, buttonData.MarginX);
                Grid.SetRow(element, buttonData.MarginY);
                this.grid.Children.Add(element);
            }
        }

        private PlaylistItem GetItemByGuid(string guid)
        {
            // Returns the region's playlist item whose GuidId matches, or null when none matches.
            return ConfigManager.Instance.GetPlaylistData(this.region, 1, false).Items.Where(n => n.GuidId == guid).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the carousel's items with one image-and-title tile per entry, each tagged with
        /// its index in the list.
        /// </summary>
        public void PrepareMenuSurfaceCarousel(List<InteractiveButtonData> buttons, ParamInteractiveMenu param, TextSurfaceLayoutData layoutData, int region, Carousel carousel)
        {
            this.carousel = carousel;
            this.buttons = buttons;
            this.region = region;
            this.layoutData = layoutData;

            // Clearing first keeps the carousel's item positions and Tags in step with the new
            // buttons list.
            this.carousel.Items.Clear();
            for (int i = 0; i < buttons.Count; i++)
            {
                InteractiveButtonData buttonData = buttons[i];
                int width = buttonData.Width > 0 ? buttonData.Width : layoutData.CarouselButtonWidth;
                int height = buttonData.Height > 0 ? buttonData.Height : layoutData.CarouselButtonHeight;

                // Carousel items are always image-and-title tiles, whatever the button type. Their
                // size is held to the same 10-pixel minimum that CreateButton applies, so the clip
                // rectangle never gets a negative size.
                width = Math.Max(10, width);
                height = Math.Max(10, height);
                Border border = CreateButtonImgAndTitle(buttonData, width, height);
                border.Tag = i;
                this.carousel.Items.Add(border);
            }
        }

        /// <summary>
        /// Fills the grid below its first three rows, which hold the title area, in the layout
        /// chosen by param. The steps are: fill in missing titles, remove the old buttons, reset
        /// the columns and extra rows, build new definitions, then place each button.
        /// </summary>
        public void PrepareMenuSurfaceGrid(List<InteractiveButtonData> buttons, ParamInteractiveMenu param, TextSurfaceLayoutData layoutData, int region)
        {
            this.buttons = buttons;
            this.region = region;
            this.layoutData = layoutData;

            //Get title for main menu items from playlist
            foreach (InteractiveButtonData buttonDataAux in buttons)
            {
                // A title is looked up only when empty. The playlist title is written into the
                // caller's entry object, so later calls that reuse the same entry already have it.
                if (string.IsNullOrEmpty(buttonDataAux.Title))
                {
                    PlaylistItem pln = GetItemByGuid(buttonDataAux.PlaylistItemGuid);
                    if (pln != null)
                    {
                        buttonDataAux.Title = pln.Title;
                    }
                }
            }

            //Remove current buttons
            for (int i = this.grid.Children.Count - 1; i >= 0; i--)
            {
                // Only Border children are removed. Every builder returns a Border, so old buttons
                // go while other children of the title area stay.
                if (this.grid.Children[i] is Border)
                {
                    this.grid.Children.RemoveAt(i);
                }
            }

            //Delete all columns & rows except title
            this.grid.ColumnDefinitions.Clear();
            // Rows 0 to 2 are kept for the title area; every later row belonged to the previous
            // set of buttons.
            if (this.grid.RowDefinitions.Count > 3)
            {
                this.grid.RowDefinitions.RemoveRange(3, this.grid.RowDefinitions.Count - 3);
            }

            int numColumns = 1;
            int numRows = 0;

            // Sizes the grid for the chosen layout. Table2Col with 5 buttons gives ceil(5/2) = 3
            // rows. Left1Col and Right1Col use two columns and one row per button, leaving one
            // column free. PositionSetForButton sizes the grid to the largest margins: margins
            // (2,0) and (0,1) give 3 columns and 2 rows. Any other value keeps 1 column and no
            // rows.
            switch (param)
            {
                case ParamInteractiveMenu.Table1Col:
                    numColumns = 1;
                    numRows = buttons.Count;
                    break;
                case ParamInteractiveMenu.Table2Col:
                    numColumns = 2;
                    numRows = (int)Math.Ceiling((double)buttons.Count / numColumns);
                    break;
                case ParamInteractiveMenu.Table3Col:
                    numColumns = 3;
                    numRows = (int)Math.Ceiling((double)buttons.Count / numColumns);
                    break;
                case ParamInteractiveMenu.Table4Col:
                    numColumns = 4;
                    numRows = (int)Math.Ceiling((double)buttons.Count / numColumns);
                    break;
                case ParamInteractiveMenu.Left1Col:
                    numColumns = 2;
                    numRows = buttons.Count;
                    break;
                case ParamInteractiveMenu.Right1Col:
                    numColumns = 2;
                    numRows = buttons.Count;
                    break;
                case ParamInteractiveMenu.PositionSetForButton:
                    numColumns = 1;
                    numRows = 1;
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        numColumns = Math.Max(numColumns, buttons[i].MarginX + 1);
                        numRows = Math.Max(numRows, buttons[i].MarginY + 1);
                    }
                    break;
            }

            //Add necessary column definitions
            for (int i = 0; i < numColumns; ++i)
            {
                // Columns have the default star width, so they share the grid's width equally.
                ColumnDefinition colDefinition = new ColumnDefinition();
                this.grid.ColumnDefinitions.Add(colDefinition);
            }

            //Add necessary row definitions
            for (int i = 0; i < numRows; ++i)
            {
                RowDefinition rowDefinition = new RowDefinition();
                //70% row (1 or 2) number of rows
                rowDefinition.Height = new GridLength(70.0 / numRows, GridUnitType.Star);
                this.grid.RowDefinitions.Add(rowDefinition);
            }

            //Add buttons
            for (int i = 0; i < buttons.Count; i++)
            {
                InteractiveButtonData buttonData = buttons[i];
                // Rows 0 to 2 hold the title area, so button rows start at 3. For example, with
                // Table3Col and 7 buttons, button 4 goes to row 3 + 4/3 = 4 and column 4 % 3 = 1.
                int row = 3 + i / numColumns;
                int col = i % numColumns;

                // Some layouts place buttons differently from the row-major fill.
                // PositionSetForButton uses the button's own margins as its cell. Right1Col
                // stacks one button per row in column 1. Left1Col stacks them in column 0.
                if (param == ParamInteractiveMenu.PositionSetForButton)
                {
                    col = buttonData.MarginX;
                    row = 3 + buttonData.MarginY;
                }
                else if (param == ParamInteractiveMenu.Right1Col)
                {
                    col = 1;
                    row = 3 + i;
                }
                else if (param == ParamInteractiveMenu.Left1Col)
                {
                    col = 0;
                    row = 3 + i;
                }

                FrameworkElement element = CreateButton(buttonData, false);
                //Store button in order to click it later
                element.Tag = i;
                Grid.SetColumn(element, col);
                Grid.SetRow(element, row);
                this.grid.Children.Add(element);
            }
        }

        /// <summary>
        /// Builds an entry with the four-argument overload, then adds the playlist GUID and
        /// margins. A null result from a LIKE or DISLIKE button without text or image is returned
        /// unchanged. The margins act as grid cells in PrepareMainMenuButtons and
        /// PositionSetForButton, and as pixel offsets in PreparePositionButtons.
        /// </summary>
        public InteractiveButtonData GetButtonData(InteractiveButtonType buttonType, InteractiveButtonData interactiveButtonData, RegionData regionData, TextSurfaceLayoutData layoutData, string PlaylistItemGuid, int MarginX, int MarginY = 0)
        {
            InteractiveButtonData d = this.GetButtonData(buttonType, interactiveButtonData, regionData, layoutData);
            if (d != null)
            {
                d.PlaylistItemGuid = PlaylistItemGuid;
                d.MarginX = MarginX;
                d.MarginY = MarginY;
            }

            return d;
        }

        /// <summary>
        /// Creates a new entry each call. It starts at the layout's button size, takes its title
        /// and image by type (mostly from the region's settings), makes untitled buttons square,
        /// then applies any positive size from interactiveButtonData. A null interactiveButtonData
        /// leaves MENU_BUTTON and POSITION_BUTTON without a title or image.
        /// </summary>
        public InteractiveButtonData GetButtonData(InteractiveButtonType buttonType, InteractiveButtonData interactiveButtonData, RegionData regionData, TextSurfaceLayoutData layoutData)
        {
            var buttonData = new InteractiveButtonData();
            buttonData.ButtonType = buttonType;
            buttonData.Height = layoutData.ButtonHeight;
            buttonData.Width = layoutData.ButtonWidth;

            switch (buttonType)
            {
                case InteractiveButtonType.HOME_BUTTON:
                    buttonData.Title = regionData.InteractiveMenuButtonText;
                    buttonData.Image = regionData.InteractiveMenuButtonImage;
                    // With no title, the width is set to the height. For example, a height of 80
                    // gives an 80x80 button, unless a positive Width is applied afterwards.
                    if (string.IsNullOrEmpty(buttonData.Title))
                    {
                        //Square button
                        buttonData.Width = buttonData.Height;
                    }
                    break;
                case InteractiveButtonType.PREV_BUTTON:
                    buttonData.Title = regionData.InteractiveMenuBackText;
                    buttonData.Image = regionData.InteractiveMenuBackImage;
                    if (string.IsNullOrEmpty(buttonData.Title))
                    {
                        //Square button
                        buttonData.Width = buttonData.Height;
                    }
                    break;
                case InteractiveButtonType.NEXT_BUTTON:
                    // NEXT_BUTTON prefers the title passed in and falls back to the region's
                    // configured next text.
                    buttonData.Title = !string.IsNullOrEmpty(interactiveButtonData?.Title) ? interactiveButtonData.Title : regionData.InteractiveMenuNextText;
                    buttonData.Image = regionData.InteractiveMenuNextImage;
                    if (string.IsNullOrEmpty(buttonData.Title))
                    {
                        //Square button
                        buttonData.Width = buttonData.Height;
                    }
                    break;
                case InteractiveButtonType.LIKE_BUTTON:
                    // Returns null when neither text nor image is configured, so callers of both
                    // overloads must handle a null entry.
                    if (string.IsNullOrEmpty(regionData.InteractiveMenuLikeText) &&
                        string.IsNullOrEmpty(regionData.InteractiveMenuLikeImage))
                    {
                        return null;
                    }
                    buttonData.Title = regionData.InteractiveMenuLikeText;
                    buttonData.Image = regionData.InteractiveMenuLikeImage;
                    if (string.IsNullOrEmpty(buttonData.Title))
                    {
                        //Square button
                        buttonData.Width = buttonData.Height;
                    }
                    break;
                case InteractiveButtonType.DISLIKE_BUTTON:
                    if (string.IsNullOrEmpty(regionData.InteractiveMenuDislikeText) &&
                        string.IsNullOrEmpty(regionData.InteractiveMenuDislikeImage))
                    {
                        return null;
                    }
                    buttonData.Title = regionData.InteractiveMenuDislikeText;
                    buttonData.Image = regionData.InteractiveMenuDislikeImage;
                    if (string.IsNullOrEmpty(buttonData.Title))
                    {
                        //Square button
                        buttonData.Width = buttonData.Height;
                    }
                    break;
                case InteractiveButtonType.MENU_BUTTON:
                    buttonData.Title = interactiveButtonData?.Title;
                    buttonData.Image = interactiveButtonData?.Image;
                    break;
                case InteractiveButtonType.POSITION_BUTTON:
                    buttonData.Title = interactiveButtonData?.Title;
                    buttonData.Image = interactiveButtonData?.Image;
                    break;
            }

            // These overrides come after the square rule, so an explicit positive width from the
            // caller replaces the squared width.
            if (interactiveButtonData != null)
            {
                if (interactiveButtonData.Height > 0)
                {
                    buttonData.Height = interactiveButtonData.Height;
                }
                if (interactiveButtonData.Width > 0)
                {
                    buttonData.Width = interactiveButtonData.Width;
                }
            }

            // Margins are reset here; only the longer overload sets them.
            buttonData.MarginX = 0;
            buttonData.MarginY = 0;

            return buttonData;
        }

        /// <summary>
        /// Applies the styling shared by every builder: corner radius, background colour with
        /// Colors.Green as the fallback passed to ColorFromString, the border thickness, a
        /// transparent border brush and the tap handler.
        /// </summary>
        public void PrepareBorder(Border border)
        {
            border.CornerRadius = new CornerRadius(this.layoutData.ButtonCornerRadius);
            var background = MibeFen.Utils.GraphicUtils.ColorFromString(this.layoutData.ButtonBackColor, Colors.Green);

            border.Background = GraphicUtils.BrushFromColor(background);
            // ButtonBackOpacity is a percentage, so 80 gives 0.8. The opacity is set on the
            // background brush rather than on the Border, so the image and title inside are not
            // dimmed by it.
            border.Background.Opacity = this.layoutData.ButtonBackOpacity / 100.0;
            border.BorderThickness = new Thickness(BUTTON_THICKNESS);
            // This transparent brush is the one whose Color ClickAnimation animates.
            border.BorderBrush = GraphicUtils.BrushFromColor(Colors.Transparent);
            border.MouseDown += ButtonMouseDown;
            // Only a direct Viewbox child is styled here. The image tile and the menu button have
            // a Grid child, so their builders call PrepareViewbox themselves.
            if (border.Child != null && border.Child is Viewbox)
            {
                PrepareViewbox((Viewbox)border.Child, 0, 0);
            }
        }

        /// <summary>
        /// The stretch settings that last are DownOnly and Uniform: the content shrinks to fit
        /// while keeping its proportions and is never enlarged beyond its natural size. A text
        /// block that is the Viewbox's child, or the first child of a stack panel, is then styled.
        /// </summary>
        public void PrepareViewbox(Viewbox vb, double marginHoriz, double marginVert)
        {
            vb.StretchDirection = StretchDirection.Both;
            vb.Stretch = Stretch.Fill;
            vb.StretchDirection = StretchDirection.DownOnly;
            vb.Stretch = Stretch.Uniform;
            if (vb.Child != null)
            {
                if (vb.Child is TextBlock)
                {
                    PrepareTextBlock((TextBlock)vb.Child);
                }
                if (vb.Child is StackPanel)
                {
                    StackPanel panel = (StackPanel)vb.Child;
                    // Expects the stack panel to hold at least one child. Every builder here adds
                    // its text block before this runs.
                    if (panel.Children[0] is TextBlock)
                    {
                        PrepareTextBlock((TextBlock)panel.Children[0]);
                    }
                }
            }
        }

        private void PrepareTextBlock(TextBlock tb)
        {
            // ButtonAlignmentParam is compared with ParamText values. Any other value leaves the
            // text block's horizontal alignment as it was.
            switch (layoutData.ButtonAlignmentParam)
            {
                case (int)ParamText.ALIGNMENT_CENTER:
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case (int)ParamText.ALIGNMENT_LEFT:
                    tb.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case (int)ParamText.ALIGNMENT_RIGHT:
                    tb.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
            }

            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.Padding = new Thickness(10, 2, 10, 2);
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Typography.Capitals = layoutData.CapitalsSmallCaps ? FontCapitals.SmallCaps : FontCapitals.Normal;
            // The text colour comes from the layout, with white used as the fallback passed to
            // ColorFromString. It replaces any foreground the builder set.
            tb.Foreground = GraphicUtils.BrushFromColor(GraphicUtils.ColorFromString(this.layoutData.ButtonTextColor, Colors.White));
            FontUtils.PrepareTextBlock(tb, layoutData.ButtonTitleFont, "");
        }

        /// <summary>
        /// A tap is accepted only on a Border whose Tag holds an index in range of the current
        /// buttons list. The sound plays if it is enabled, the entry is stored and the animation
        /// starts. Clearing the Tag makes later taps on that border do nothing until a Prepare call
        /// rebuilds it.
        /// </summary>
        private void ButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (!(sender is Border bd))
            {
                return;
            }

            if (bd.Tag != null)
            {
                // Cleared first so that a tap that is out of range leaves nothing for
                // animationCompleted to open. A tap on a border already clicked (Tag cleared)
                // keeps the chosen entry.
                this.buttonClickedData = null;

                // The cast expects a boxed int, which every Prepare method stores in Tag.
                int buttonIndex = (int)bd.Tag;
                // An index can be out of range when the border was built for an earlier, longer
                // list than the one now stored.
                if (buttonIndex >= 0 && buttonIndex < this.buttons.Count)
                {
                    if (ConfigManager.Instance.GetCurrentLayoutData().PlayClickSound)
                    {
                        SpeechSynthesis.Instance.PlayWav(ConfigManager.Instance.GetButtonClickFileName());
                    }
                    this.buttonClickedData = this.buttons[(int)bd.Tag];
                    bd.Tag = null;
                    // Marking the event handled stops it from bubbling further once a tap has been
                    // accepted.
                    e.Handled = true;
                    ClickAnimation(bd);
                }
            }
        }

        /// <summary>
        /// Fades the border brush from DivColor, or GreenYellow as the fallback, to transparent
        /// over 600 ms, and raises the icon and title to full opacity while the animation runs.
        /// </summary>
        private void ClickAnimation(Border border)
        {
            ColorAnimation animation = new ColorAnimation();
            animation.From = MibeFen.Utils.GraphicUtils.ColorFromString(layoutData.DivColor, Colors.GreenYellow);
            animation.To = Colors.Transparent;
            //Prepare animation timing
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(600));
            // The animation clock raises Completed, so the tapped border is passed on as sender.
            animation.Completed += (s, e) => animationCompleted(border, e);
            //Begin animation
            (border.BorderBrush).BeginAnimation(SolidColorBrush.ColorProperty, animation);

            // UIHelper returns null when the border holds no image or text block, for example on a
            // text-only button with no title.
            Image image = UIHelper.FindImageInBorder(border);
            if (image != null)
            {
                image.Opacity = ELEMENTS_OPACITY_CLICKED;
            }
            TextBlock tb = UIHelper.FindTextBlockInBorder(border);
            if (tb != null)
            {
                tb.Opacity = ELEMENTS_OPACITY_CLICKED;
            }
        }

        /// <summary>
        /// Puts the icon and title back to their resting opacity, then passes the stored entry to
        /// the surface manager of the region set by the last Prepare call. If no manager exists,
        /// the entry stays stored until the next accepted tap clears it.
        /// </summary>
        private void animationCompleted(object sender, EventArgs e)
        {
            if (sender is Border)
            {
                Border border = sender as Border;
                Image image = UIHelper.FindImageInBorder(border);
                if (image != null)
                {
                    image.Opacity = ELEMENTS_OPACITY_NORMAL;
                }
                TextBlock tb = UIHelper.FindTextBlockInBorder(border);
                if (tb != null)
                {
                    tb.Opacity = ELEMENTS_OPACITY_NORMAL;
                }
            }

            if (this.buttonClickedData != null)
            {
                SurfaceManager sm = LayoutManager.Instance.GetSurfaceManager(this.region);
                if (sm != null)
                {
                    sm.ButtonGoDeepClicked(this.buttonClickedData);
                    this.buttonClickedData = null;
                }
            }
        }
    }
}
