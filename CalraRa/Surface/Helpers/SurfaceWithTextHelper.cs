/*
 * Styles a panel that shows a title, an optional subtitle and description text from a text layout
 * configuration. Registered TextBlocks get their text, font, alignment and small-caps setting.
 * Border controls found under the panel get background color, opacity and corner radius, and
 * Rectangles found there get the separator color. A typical sequence is to construct the helper,
 * register the text blocks and grid rows, call a Prepare overload, and then call DataIsSet to
 * collapse empty rows and hide empty borders. Borders named borderTitle and borderSubTitle use the
 * title colors, and every other border uses the description colors. Most styling methods swallow
 * exceptions, so a failure can leave the panel only partly styled.
 */
using CalraRa.Utils;
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace CalraRa.Surface.Helpers
{
    /// <summary>
    /// Helps with filling title, description, background and its texts. Useful in SurfaceImage and others.
    /// </summary>
    public class SurfaceWithTextHelper
    {
        private static double BORDER_SEMI_TRANSPARENT = 0.4;

        /// <summary>
        /// The panel searched for borders, separators and text blocks, and the default target for
        /// background brushes.
        /// </summary>
        private Panel backControl;
        /// <summary>
        /// Title fields; only the first one is checked when deciding whether a title exists.
        /// </summary>
        private List<TextBlock> titleTextBoxes = new List<TextBlock>();
        private TextBlock subtitleTextBox;
        /// <summary>
        /// Each title row is paired with the height it had when registered, so DataIsSet can
        /// restore it after collapsing the row to zero.
        /// </summary>
        private List<Tuple<RowDefinition, GridLength>> titleRows = new List<Tuple<RowDefinition, GridLength>>();
        private List<Tuple<RowDefinition, GridLength>> descRows = new List<Tuple<RowDefinition, GridLength>>();
        private List<TextBlock> descTextBoxes = new List<TextBlock>();
        /// <summary>
        /// Filled by CollectSeparators and CollectBorders from the panel's visual tree; elements
        /// added to the panel later are missing until these methods run again.
        /// </summary>
        private List<Rectangle> separators = new List<Rectangle>();
        private List<Border> borders = new List<Border>();

        /// <summary>
        /// Creates new instance, collects all borders and separators.
        /// </summary>
        public SurfaceWithTextHelper(Panel backControl)
        {
            this.backControl = backControl;
            CollectBorders();
            CollectSeparators();
        }

        public void CollectBorders()
        {
            // Clearing first lets the collect methods be called again without duplicating entries.
            borders.Clear();
            foreach (Border b in ControlsUtils.FindVisualChildren<Border>(backControl))
                borders.Add(b);
        }

        public void CollectSeparators()
        {
            separators.Clear();
            foreach (Rectangle r in ControlsUtils.FindVisualChildren<Rectangle>(backControl))
                separators.Add(r);
        }

        /// <summary>
        /// Adds text field for title text.
        /// </summary>
        /// <param name="textBlock">Field for title text.</param>
        public void AddTitleTextBox(TextBlock textBlock)
        {
            titleTextBoxes.Add(textBlock);
        }

        /// <summary>
        /// Adds text field for sub title text.
        /// </summary>
        /// <param name="textBlock">Field for sub title text.</param>
        public void AddSubTitleTextBox(TextBlock textBlock)
        {
            // Only one subtitle is kept; a later call replaces the earlier block.
            this.subtitleTextBox = textBlock;
        }

        public void AddDescTextBox(TextBlock textBlock)
        {
            descTextBoxes.Add(textBlock);
        }

        /// <summary>
        /// Removes all children except the last one and forgets the description fields.
        /// </summary>
        public void ClearTextBoxes()
        {
            if (backControl.Children.Count > 0)
                backControl.Children.RemoveRange(0, backControl.Children.Count - 1);
            descTextBoxes.Clear();
        }

        /// <summary>
        /// Every TextBlock under the panel that is not a registered title or subtitle becomes a
        /// description field, so titles and the subtitle must be registered first. A repeat call
        /// adds the same blocks again.
        /// </summary>
        public void AddDescTextBoxAllNotTitle()
        {
            foreach (TextBlock textBlock in ControlsUtils.FindVisualChildren<TextBlock>(backControl))
            {
                if (titleTextBoxes.Contains(textBlock))
                    continue;
                if (textBlock == subtitleTextBox)
                    continue;
                descTextBoxes.Add(textBlock);
            }
        }

        public void AddTitleRow(RowDefinition rowDefinition)
        {
            // The height captured here is the full height that DataIsSet restores when the row has
            // text.
            titleRows.Add(new Tuple<RowDefinition, GridLength>(rowDefinition, rowDefinition.Height));
        }

        public void AddDescRow(RowDefinition rowDefinition)
        {
            descRows.Add(new Tuple<RowDefinition, GridLength>(rowDefinition, rowDefinition.Height));
        }

        /// <summary>
        /// Reserves space for the interactive menu by moving the grid down, or by shortening it at
        /// the bottom. The reserved space is the button height plus 10. Example: button height 40,
        /// menu at the top and fullHeight 600 give the grid y 50 and height 550. The grid height is
        /// never below 10.
        /// </summary>
        public void SetGridWithMenuDistance(int region, Grid grid, double fullHeight)
        {
            int top = 0;
            int bottom = 0;

            var data = MibeFen.Config.ConfigManager.Instance.GetRegionData(region);
            var descData = MibeFen.Config.ConfigManager.Instance.GetTextSurfaceLayoutData(region);

            // A bottom menu is reserved only when InteractiveMenuOnTop is also true; otherwise
            // both offsets stay 0.
            if (data.InteractiveMenuShow && data.InteractiveMenuOnTop)
            {
                // The region's own menu button height is used when UseThisInsteadDefaults is set;
                // otherwise the text surface's button height is used.
                int height = (data.menuSurfaceLayoutData.UseThisInsteadDefaults ? data.menuSurfaceLayoutData.ButtonHeight : descData.ButtonHeight) + 10;
                if (data.InteractiveMenuBottom)
                    bottom = height;
                else
                    top = height;
            }

            Canvas.SetTop(grid, top);
            grid.Height = Math.Max(10, fullHeight - top - bottom);
        }

        /// <summary>
        /// Fills titles and descriptions, then moves the title and description borders between grid
        /// cells and picks an alignment from paramImage before applying the shared styling. The
        /// subtitle's text is not set here.
        /// </summary>
        public void Prepare(TextSurfaceLayoutData layoutData, ParamImage paramImage, string title, string description, Panel controlToSetBackground = null)
        {
            foreach (TextBlock e in titleTextBoxes)
            {
                e.Text = paramImage == ParamImage.NoTitleAndDesc ? "" : title;
            }
            foreach (TextBlock e in descTextBoxes)
            {
                e.Text = paramImage == ParamImage.NoTitleAndDesc ? "" : description;
            }

            // border and text align position
            // default
            TextAlignment alignment = TextAlignment.Left;

            // With NoTitleAndDesc the texts are emptied and the borders keep their current cells.
            if (paramImage != ParamImage.NoTitleAndDesc)
            {
                // Find returns null when no border has that name, which is why both results are
                // checked before use.
                Border borderTitle = borders.Find(n => n.Name.Equals("borderTitle"));
                Border borderDesc = borders.Find(n => n.Name.Equals("borderDesc"));

                if (borderTitle != null)
                {
                    // The grid is used as columns 0 to 2 and content rows 1 and 3. The title takes
                    // one row and the description takes the other, e.g. TitleBottomRight puts the
                    // title in column 2, row 3, and the description in row 1, with right-aligned
                    // text.
                    switch (paramImage)
                    {
                        case ParamImage.TitleCenter:
                            borderTitle.SetValue(Grid.ColumnProperty, 0);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 3);
                            borderTitle.SetValue(Grid.RowProperty, 1);

                            // Only the description's row changes; its column and span stay as they
                            // are.
                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 3);

                            alignment = TextAlignment.Center;
                            break;

                        case ParamImage.TitleBottomCenter:
                            borderTitle.SetValue(Grid.ColumnProperty, 0);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 3);
                            borderTitle.SetValue(Grid.RowProperty, 3);

                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 1);

                            alignment = TextAlignment.Center;
                            break;

                        case ParamImage.TitleBottomLeft:
                            borderTitle.SetValue(Grid.ColumnProperty, 0);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 1);
                            borderTitle.SetValue(Grid.RowProperty, 3);

                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 1);

                            break;

                        case ParamImage.TitleBottomRight:
                            borderTitle.SetValue(Grid.ColumnProperty, 2);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 1);
                            borderTitle.SetValue(Grid.RowProperty, 3);

                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 1);

                            alignment = TextAlignment.Right;
                            break;

                        case ParamImage.TitleRight:
                            borderTitle.SetValue(Grid.ColumnProperty, 2);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 1);
                            borderTitle.SetValue(Grid.RowProperty, 1);

                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 3);

                            alignment = TextAlignment.Right;
                            break;

                        // Any other value puts the title at the top left in one column, with
                        // left-aligned text.
                        default:
                            borderTitle.SetValue(Grid.ColumnProperty, 0);
                            borderTitle.SetValue(Grid.ColumnSpanProperty, 1);
                            borderTitle.SetValue(Grid.RowProperty, 1);

                            if (borderDesc != null)
                                borderDesc.SetValue(Grid.RowProperty, 3);

                            break;
                    }
                }
            }
            // With NoTitleAndDesc the alignment stays Left.
            Prepare(layoutData, alignment, controlToSetBackground);
        }

        public void Prepare(TextSurfaceLayoutData layoutData, ParamText paramText, Panel controlToSetBackground)
        {
            // default
            TextAlignment alignment = TextAlignment.Left;

            // Values other than the three alignments keep the Left default.
            switch (paramText)
            {
                case ParamText.ALIGNMENT_CENTER:
                    alignment = TextAlignment.Center;
                    break;

                case ParamText.ALIGNMENT_LEFT:
                    alignment = TextAlignment.Left;
                    break;

                case ParamText.ALIGNMENT_RIGHT:
                    alignment = TextAlignment.Right;
                    break;
            }
            Prepare(layoutData, alignment, controlToSetBackground);
        }

        public void Prepare(TextSurfaceLayoutData layoutData, TextAlignment textAlignment = TextAlignment.Left, Panel controlToSetBackground = null)
        {
            try
            {
                // BackColor falls back to Transparent when it can't be parsed. An exception here
                // skips all styling.
                Prepare(layoutData, GraphicUtils.BrushFromColor(GraphicUtils.ColorFromString(layoutData.BackColor, Colors.Transparent)), textAlignment, controlToSetBackground);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Applies fonts in the order description, subtitle, title, then the background, borders
        /// and separators. An exception stops the remaining steps without reporting.
        /// </summary>
        public void Prepare(TextSurfaceLayoutData layoutData, Brush backBrush, TextAlignment textAlignment = TextAlignment.Left, Panel controlToSetBackground = null)
        {
            try
            {
                SetTextList(descTextBoxes, layoutData.DescriptionFont, layoutData.CapitalsSmallCaps, textAlignment);
                SetTextBox(subtitleTextBox, layoutData.SubTitleFont, layoutData.CapitalsSmallCaps, textAlignment);
                SetTextList(titleTextBoxes, layoutData.TitleFont, layoutData.CapitalsSmallCaps, textAlignment);
                // When a different panel receives the brush, backControl is made transparent so
                // only that panel shows the background.
                if (controlToSetBackground == null)
                    controlToSetBackground = backControl;
                else
                    backControl.Background = GraphicUtils.BrushFromColor(Colors.Transparent);
                controlToSetBackground.Background = backBrush;
                SetBorders(layoutData);
                // Separators use DivColor, or black when it can't be parsed.
                SetSeparators(layoutData.DivColor, Colors.Black);
            }
            catch (Exception) { }
        }

        public void SetImageRoundedCorners(Image image, double cornerRadius)
        {
            // assuming the photo is square - imageing that is not, looks bad
            Border mask = new Border
            {
                Width = 200,
                Height = 200,
                CornerRadius = new CornerRadius(cornerRadius),
                Background = Brushes.White
            };
            // By default a VisualBrush stretches the 200×200 mask over the image, so cornerRadius
            // is measured against 200; for example, 100 turns a square image into a circle.
            VisualBrush brush = new VisualBrush
            {
                Visual = mask
            };
            image.OpacityMask = brush;
        }

        /// <summary>
        /// Only the first title field decides whether the title has text.
        /// </summary>
        private bool TitleHasText()
        {
            return titleTextBoxes.Count > 0 && !string.IsNullOrEmpty(titleTextBoxes[0].Text);
        }
        private bool SubTitleHasText()
        {
            return subtitleTextBox != null && !string.IsNullOrEmpty(subtitleTextBox.Text);
        }
        private bool DescHasText()
        {
            return descTextBoxes.Count > 0 && !string.IsNullOrEmpty(descTextBoxes[0].Text);
        }

        /// <summary>
        /// Call this after the texts are set. Rows collapse to zero height when they have no text
        /// and otherwise get back the height captured when they were registered. The title rows
        /// stay visible if only the subtitle has text.
        /// </summary>
        public void DataIsSet(double controlWidth = 0)
        {
            foreach (Tuple<RowDefinition, GridLength> tuple in titleRows)
                tuple.Item1.Height = (TitleHasText() || SubTitleHasText()) ? tuple.Item2 : new GridLength(0);
            foreach (Tuple<RowDefinition, GridLength> tuple in descRows)
                tuple.Item1.Height = DescHasText() ? tuple.Item2 : new GridLength(0);

            foreach (TextBlock textBlock in titleTextBoxes)
            {
                if ((textBlock.Parent is Border) && (((Border)textBlock.Parent).Parent is StackPanel))
                {
                    StackPanel stackPanel = (StackPanel)((Border)textBlock.Parent).Parent;
                    int len = String.IsNullOrEmpty(textBlock.Text) ? 0 : textBlock.Text.Length;
                    // The title panel gets 80 units per character, capped at 800; for example, 5
                    // characters give 400 and an empty title gives 0.
                    stackPanel.Width = Math.Min(len * 80, 800);
                }
            }
            foreach (TextBlock textBlock in descTextBoxes)
            {
                if ((textBlock.Parent is Border) && (((Border)textBlock.Parent).Parent is StackPanel))
                {
                    StackPanel stackPanel = (StackPanel)((Border)textBlock.Parent).Parent;
                    int len = String.IsNullOrEmpty(textBlock.Text) ? 0 : textBlock.Text.Length;
                    // The description panel gets 10 units per character, capped at 1800, which is
                    // reached at 180 characters.
                    stackPanel.Width = Math.Min(len * 10, 1800);
                }
            }
            if (subtitleTextBox != null)
                subtitleTextBox.Visibility = string.IsNullOrEmpty(subtitleTextBox.Text) ? Visibility.Collapsed : Visibility.Visible;

            // Runs last so borders are judged on the final texts.
            HideEmptyBorders();
        }

        /// <summary>
        /// Splits the height between title and description as star values that sum to 100; for
        /// example, 25 gives 25* and 75*. A value of zero or less becomes 30. Without title text
        /// the title row is 0 and the description gets 100*. A later DataIsSet call replaces these
        /// heights with the captured ones.
        /// </summary>
        public void SetTitleHeightPercent(int titleHeight)
        {
            if (titleHeight <= 0)
                titleHeight = 30;
            bool hasTitleText = TitleHasText() || SubTitleHasText();
            if (titleRows.Count > 0)
                titleRows[0].Item1.Height = hasTitleText ? new GridLength(titleHeight, GridUnitType.Star) : new GridLength(0);
            foreach (Tuple<RowDefinition, GridLength> tuple in descRows)
                tuple.Item1.Height = hasTitleText ? new GridLength(100 - titleHeight, GridUnitType.Star) : new GridLength(100, GridUnitType.Star);
        }

        /// <summary>
        /// An exception stops styling of the remaining boxes in this list.
        /// </summary>
        private void SetTextList(List<TextBlock> textboxes, FontData fontData, bool capitalsSmallCaps, TextAlignment textAlignment)
        {
            try
            {
                foreach (TextBlock textBox in textboxes)
                {
                    SetTextBox(textBox, fontData, capitalsSmallCaps, textAlignment);
                }
            }
            catch (Exception) { }
        }

        private void SetTextBox(TextBlock textBlock, FontData fontData, bool capitalsSmallCaps, TextAlignment textAlignment)
        {
            // A null subtitle is skipped, so Prepare works when no subtitle was registered.
            if (textBlock == null)
                return;
            string paramFontColor = "";
            // The font color override comes from the block's Tag only when the Tag is a
            // TextBlockTag; otherwise an empty color string is passed.
            if (textBlock.Tag is TextBlockTag)
            {
                TextBlockTag tbTag = (TextBlockTag)textBlock.Tag;
                paramFontColor = ColorUtils.ToString(GraphicUtils.ToDrawingColor(tbTag.FontColor));
            }
            textBlock.Typography.Capitals = capitalsSmallCaps ? FontCapitals.SmallCaps : FontCapitals.Normal;
            textBlock.TextAlignment = textAlignment;
            FontUtils.PrepareTextBlock(textBlock, fontData, paramFontColor);
        }

        private void SetSeparators(string colorString, Color defColor)
        {
            Color col = GraphicUtils.ColorFromString(colorString, defColor);
            foreach (Rectangle rect in separators)
            {
                rect.Fill = GraphicUtils.BrushFromColor(col);
            }
        }

        public void SetRectColor(Rectangle rect, string colorString, Color defColor)
        {
            Color col = GraphicUtils.ColorFromString(colorString, defColor);
            rect.Fill = GraphicUtils.BrushFromColor(col);
        }

        public void SetRectColor(Rectangle rect, Color sepColor)
        {
            rect.Fill = GraphicUtils.BrushFromColor(sepColor);
        }

        /// <summary>
        /// Sets an image from the configured file or repository path as the background, but only
        /// when the name is non-empty and the resolved file exists. BackgroundOpacity is on a 0 to
        /// 100 scale, e.g. 40 gives 0.4. Borders are then made fully transparent or restyled from
        /// the layout. If an exception occurs after the background is replaced, the background
        /// stays.
        /// </summary>
        public void SetImageAsBackground(string fileName, string defFilesPath, int region, TextSurfaceLayoutData layoutData, bool bordersFullTransparent = false, Panel controlToSetBackground = null)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            string imagePath = ConfigManager.Instance.FindFilePathOrRepo(fileName, region, defFilesPath);
            if (System.IO.File.Exists(imagePath))
            {
                try
                {
                    ImageBrush brushText = new ImageBrush();
                    brushText.ImageSource = new BitmapImage(new Uri(imagePath));
                    if (controlToSetBackground == null)
                        controlToSetBackground = backControl;
                    controlToSetBackground.Background = brushText;

                    double opacity0to1 = (double)layoutData.BackgroundOpacity / 100;
                    controlToSetBackground.Background.Opacity = opacity0to1;

                    if (bordersFullTransparent)
                        SetBordersFullTransparent();
                    else
                        SetBordersSemiTransparent(layoutData);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Borders named borderTitle and borderSubTitle get the title color and opacity; every
        /// other collected border gets the description color and opacity. All of them share one
        /// corner radius.
        /// </summary>
        private void SetBorders(TextSurfaceLayoutData layoutData)
        {
            Border borderTitle = borders.Find(n => n.Name.Equals("borderTitle"));
            Border borderSubTitle = borders.Find(n => n.Name.Equals("borderSubTitle"));

            foreach (Border border in borders)
            {
                SetBorder(border, layoutData, border == borderTitle || border == borderSubTitle);
            }
        }

        private void SetBorder(Border border, TextSurfaceLayoutData layoutData, bool isTitle)
        {
            if (isTitle)
                SetBorder(border, GraphicUtils.ColorFromString(layoutData.TitleBackColor, Colors.Transparent), layoutData.TitleBackOpacity, layoutData.CornerRadius);
            else
                SetBorder(border, GraphicUtils.ColorFromString(layoutData.DescBackColor, Colors.Transparent), layoutData.DescBackOpacity, layoutData.CornerRadius);
        }

        /// <summary>
        /// opacity0to100 is scaled to 0..1, e.g. 40 gives 0.4, and applied to the new background
        /// brush.
        /// </summary>
        public void SetBorder(Border border, Color color, double opacity0to100, int cornerRadius)
        {
            border.CornerRadius = new CornerRadius(cornerRadius);
            border.Background = GraphicUtils.BrushFromColor(color);
            border.Background.Opacity = opacity0to100 / 100;
        }

        /// <summary>
        /// Applies the set color and opacity to the borders that contain some text.
        /// </summary>
        public void ShowFilledBorders(TextSurfaceLayoutData layoutData)
        {
            Border borderTitle = borders.Find(n => n.Name.Equals("borderTitle"));
            Border borderSubTitle = borders.Find(n => n.Name.Equals("borderSubTitle"));

            foreach (Border border in borders)
            {
                bool hasText = false;
                // Unlike HideEmptyBorders, this check uses the raw text, so text made only of tags
                // counts as filled.
                foreach (TextBlock textBlock in ControlsUtils.FindVisualChildren<TextBlock>(border))
                {
                    if (!string.IsNullOrEmpty(textBlock.Text))
                    {
                        hasText = true;
                        break;
                    }
                }
                if (hasText)
                    SetBorder(border, layoutData, border == borderTitle || border == borderSubTitle);
            }
        }

        /// <summary>
        /// A border whose TextBlocks are all empty after tags are stripped, or that holds no
        /// TextBlock, gets background opacity 0. Its color and radius stay, so a later SetBorders
        /// or ShowFilledBorders call can show it again.
        /// </summary>
        public void HideEmptyBorders()
        {
            foreach (Border border in borders)
            {
                bool hasText = false;
                foreach (TextBlock textBlock in ControlsUtils.FindVisualChildren<TextBlock>(border))
                {
                    if (!string.IsNullOrEmpty(StringUtils.StripTags(textBlock.Text)))
                    {
                        hasText = true;
                        break;
                    }
                }
                if (!hasText)
                    border.Background.Opacity = 0;
            }
        }

        /// <summary>
        /// Applies one radius and opacity to every collected border, whatever its text, and keeps
        /// each border's current color.
        /// </summary>
        public void SetGridBorders(int cornerRadius, int opacity0to100)
        {
            foreach (Border border in borders)
            {
                border.CornerRadius = new CornerRadius(cornerRadius);
                border.Background.Opacity = (double)opacity0to100 / 100;
            }
        }

        public void SetBordersFullTransparent()
        {
            foreach (Border border in borders)
            {
                border.Background.Opacity = 0;
            }
        }

        /// <summary>
        /// Delegates to SetBorders, so the title and description opacities from the layout are
        /// used.
        /// </summary>
        public void SetBordersSemiTransparent(TextSurfaceLayoutData layoutData)
        {
            SetBorders(layoutData);
        }

        public void SetBordersSemiTransparentKeepColor(TextSurfaceLayoutData layoutData)
        {
        }
    }
}
