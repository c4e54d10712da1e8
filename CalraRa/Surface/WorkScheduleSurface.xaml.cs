/*
 * Renders a work schedule playlist item as a WPF table placed below a title, subtitle and
 * description area. Open picks the layout data, sets up the background image and title texts, and
 * then rebuilds gridData from the item's extra data string. In that string, rows are split on
 * backslash and cells on semicolon, and inline tags set spans, widths, heights, fonts, colors and
 * borders. The grid interleaves 2-pixel separator tracks with data tracks, so source row r and
 * column c land at grid index 2r+1 and 2c+1, and a span of n cells covers 2n-1 tracks.
 * MergedRegions carries state across the build loop so that cells covered by an earlier span are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Animations;
using CalraRa.Surface.Helpers;

namespace CalraRa.Surface
{
	///<summary>
	/// Shows Json based work schedule
	///</summary>

	public partial class WorkScheduleSurface : UserControl, ISurface
	{
		/// <summary>
		/// Spans in source row and column units, not grid indices. CheckNewMerge adds to this list
		/// and IsMerged reads it, and it is cleared at the start of each sheet build.
		/// </summary>
		private readonly List<MergedRegion> MergedRegions = new List<MergedRegion>();

		/// <summary>
		/// Uses two helpers: one bound to the canvas for the title, subtitle and description, and a
		/// second bound to the data grid that is refilled on every Open.
		/// </summary>
		public WorkScheduleSurface(int region)
		{
			InitializeComponent();
			this.region = region;
			surfaceHelper = new SurfaceWithTextHelper(canvas);
			surfaceHelper.AddTitleTextBox(textTitle);
			surfaceHelper.AddSubTitleTextBox(textsubTitle);
			surfaceHelper.AddTitleRow(titleRow);
			surfaceHelper.AddTitleRow(titleSep);
			surfaceHelper.AddDescTextBoxAllNotTitle();

			// This helper's text boxes are cleared and collected again on each Open, because the
			// table cells are rebuilt then.
			surfaceHelperDataGrid = new SurfaceWithTextHelper(gridData);

			backImageAnimator = new BackImageAnimator(image);
		}

		/// <summary>
		/// Accepts only items whose type is WorkSchedule.
		/// </summary>
		public bool IsSupported(PlaylistItem playlistItem)
		{
			if (playlistItem.PlaylistItemType == PlaylistItemType.WorkSchedule)
				return true;

			return false;
		}

		/// <summary>
		/// Returns an empty array, so no file extension selects this surface.
		/// </summary>
		public string[] SupportedExtensions()
		{
			return supExtensions;
		}

		/// <summary>
		/// Returns true once the table is built. Any exception inside the try, including a null
		/// extra data string reaching Split, is logged and yields false.
		/// </summary>
		public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
		{
			LogWriter.Instance.Msg(region, this, "Open: " + playlistItem.Title + " / " + playlistItem.ItemName);

			// Uses the region's default layout unless the item carries its own layout flagged
			// UseThisInsteadDefaults.
			TextSurfaceLayoutData layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
			if (playlistItem.textSurfaceLayoutData != null && playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
				layoutData = playlistItem.textSurfaceLayoutData;

			// This cast is outside the try below, so a parameter of another type throws to the
			// caller instead of returning false.
			surfaceHelper.Prepare(layoutData, (ParamText)playlistItem.PlaylistItemTypeParam, mainCanv);

			// With a background file, the borders turn semi-transparent, and the image zooms in
			// only when it opened and ImageAnimations is on. Without one, the borders are fully
			// transparent.
			string backFileName = ConfigManager.Instance.GetBackgroundFileName(playlistItem.FileName, region, filesPath);
			if (!string.IsNullOrEmpty(backFileName))
			{
				string bgFileName = ConfigManager.Instance.FindFilePathOrRepo(backFileName, region, filesPath);
				if (backImageAnimator.OpenImage(bgFileName, AspectRatioType.FILL, layoutData.AutoBackground, mainCanv, layoutData.BackgroundOpacity))
					if (layoutData.ImageAnimations)
						backImageAnimator.ZoomIn();

				surfaceHelper.SetBordersSemiTransparent(layoutData);
			}
			else
			{
				surfaceHelper.SetBordersFullTransparent();
			}

			// Texts are emptied first, so a failing assignment below leaves empty text rather than
			// the previous item's text.
			textTitle.Text = "";
			textsubTitle.Text = "";
			textDesc.Text = "";

			try
			{
				textTitle.Text = playlistItem.Title;
				textsubTitle.Text = playlistItem.SubTitle;
				textDesc.Text = playlistItem.Description;

				// A title height of zero or less becomes 30, and the value is written back into
				// the layout data object.
				if (layoutData.TitleHeight <= 0)
					layoutData.TitleHeight = 30;

				// The description row collapses to zero height when there is no description.
				rowDesc.Height = string.IsNullOrEmpty(textDesc.Text) ? new GridLength(0) : new GridLength(10, GridUnitType.Star);
				// The subtitle is not checked here. When both title and description are empty, the
				// title area collapses and the table takes all the height. Otherwise the two areas
				// share a star ratio of TitleHeight to 100 minus TitleHeight, so 30 gives 30:70.
				if (string.IsNullOrEmpty(textDesc.Text) && string.IsNullOrEmpty(textTitle.Text))
				{
					titleMainRow.Height = new GridLength(0);
					gridMainRow.Height = new GridLength(100, GridUnitType.Star);
				}
				else
				{
					titleMainRow.Height = new GridLength(layoutData.TitleHeight, GridUnitType.Star);
					gridMainRow.Height = new GridLength(100-layoutData.TitleHeight, GridUnitType.Star);
				}
				
				// The order matters: the helper is cleared, the grid is rebuilt, and only then are
				// text boxes added back and prepared, so the helper works on the fresh cells.
				surfaceHelperDataGrid.ClearTextBoxes();
				SetExtraDataToSheet(layoutData, playlistItem.ExtraDataString);
				surfaceHelperDataGrid.AddDescTextBoxAllNotTitle();
				// The zero written here is also the corner radius that SetGridBorders receives
				// below.
				layoutData.CornerRadius = 0; // corners rounded by border
				surfaceHelperDataGrid.Prepare(layoutData, Brushes.Transparent, TextAlignment.Left);
				surfaceHelperDataGrid.CollectBorders();

				// Uses DescBackOpacity only when a background image is shown; otherwise the grid
				// borders use an opacity of 100.
				if (backImageAnimator.IsImageInBackground())
					surfaceHelperDataGrid.SetGridBorders(layoutData.CornerRadius, layoutData.DescBackOpacity);
				else
					surfaceHelperDataGrid.SetGridBorders(layoutData.CornerRadius, 100);

				surfaceHelper.DataIsSet();

				return true;
			}
			catch (Exception ex)
			{
				LogWriter.Instance.ExceptionLog(region, this, ex);
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the whole table from scratch. It parses the string row by row and cell by cell,
		/// adds grid tracks lazily, skips cells covered by spans, and places each cell's border,
		/// text and side separators.
		/// </summary>
		private void SetExtraDataToSheet(TextSurfaceLayoutData layoutData, string data)
		{
			// tags "CC<colspan> RC<rowspan> FColor<#000000> BCG<#123456> B I U"

			int globalMaxFontSize = 50;
			MergedRegions.Clear();

			Color divColor = GraphicUtils.ColorFromString(layoutData.DivColor, Colors.Black);

			// Removes all children, rows and columns so that track indices start at 0 again; the
			// 2i+1 index math depends on this.
			gridData.Children.RemoveRange(0, gridData.Children.Count);
			gridData.RowDefinitions.RemoveRange(0, gridData.RowDefinitions.Count);
			gridData.ColumnDefinitions.RemoveRange(0, gridData.ColumnDefinitions.Count);

			// process rows
			string[] rows = data.Split(new char[] { '\\' });
			// For each row: the first row adds a separator at grid row 0, then every row adds its
			// data row and a separator below it. So row 2 lands at grid row 5.
			for (int row = 0; row < rows.Length; row++)
			{
				string rowText = rows[row];

				// create first separator
				if (row == 0)
					CreateHorizontalSeparator(layoutData.TableHorizontalSeparator, 0, 100, divColor);

				// create row definition
				int gridRow = CreateDataRowDefinition(layoutData, rowText);

				// create horizontal separator
				CreateHorizontalSeparator(layoutData.TableHorizontalSeparator, 0, 100, divColor);

				// process cols
				string[] cols = rowText.Split(new char[] { ';' });
				for (int col = 0; col < cols.Length; col++)
				{
					string colText = cols[col];

					// The font size starts at 50. An FSDef value of 8 or more replaces it for this
					// cell and every later cell in reading order; smaller values are ignored.
					int? fontSize = StringUtils.GetTagValue(colText, "FSDef");
					if (fontSize.HasValue)
						if (fontSize >= 8)
							globalMaxFontSize = fontSize.Value;

					// Columns are created lazily by the first row that reaches them, so the CW
					// width tag is read only from that cell. Column 0 also adds the leading
					// separator. For example, column 1 becomes grid column 3, after separators 0
					// and 2.
					int gridCol = ColToDataGridColIdx(col);

					// create col definition
					if (gridCol >= gridData.ColumnDefinitions.Count)
					{
						// create first header separator
						if (col == 0)
							CreateVerticalSeparator(layoutData.TableVerticalSeparator, 0, 100, divColor);

						CreateDataColDefinition(colText);
						CreateVerticalSeparator(layoutData.TableVerticalSeparator, 0, 100, divColor);
					}

					// Covered cells are skipped only after their column definition exists, so the
					// grid keeps its shape while their text and tags are ignored. The check runs
					// before CheckNewMerge, so a span's own origin cell is never skipped.
					if (IsMerged(row, col))
						continue;

					CheckNewMerge(colText, row, col, out int rowCount, out int colCount);

					// create text box
					CreateTextBox(gridData, gridRow, gridCol, rowCount, colCount, colText, layoutData, globalMaxFontSize);

					// A span of n cells covers 2n-1 grid tracks: the n data tracks plus the n-1
					// separators between them. For example, CC3 starting at grid column 1 covers
					// columns 1 to 5.
					SetBordersGrid(RowToDataGridRowIdx(row), ColToDataGridColIdx(col), rowCount * 2 - 1, colCount * 2 - 1, new CellBorders(colText), divColor);
				}
			}
		}

		/// <summary>
		/// Builds one cell as a colored Border holding a Viewbox that holds a TextBlock. Formatting
		/// comes from the cell's tags, falling back to the column tags and then to the layout
		/// colors.
		/// </summary>
		private void CreateTextBox(Grid grid, int gridRow, int gridCol, int rowCount, int colCount, string text, TextSurfaceLayoutData layoutData, int maxFontSize)
		{
			// create text box
			ColumnDefinitionTags colTags = (ColumnDefinitionTags)gridData.ColumnDefinitions[gridCol].Tag;
			if (colTags == null)
				colTags = new ColumnDefinitionTags();

			Viewbox container = new Viewbox();
			container.StretchDirection = StretchDirection.DownOnly;
			container.Stretch = Stretch.Uniform;
			// The cell tags L, R and C, checked in that order, override the column's horizontal
			// alignment. Vertical alignment is center unless VATop or VABot is given.
			if (StringUtils.HasTag(text, "L"))
				container.HorizontalAlignment = HorizontalAlignment.Left;
			else if (StringUtils.HasTag(text, "R"))
				container.HorizontalAlignment = HorizontalAlignment.Right;
			else if (StringUtils.HasTag(text, "C"))
				container.HorizontalAlignment = HorizontalAlignment.Center;
			else
				container.HorizontalAlignment = colTags.HorizontalAlignment;
			if (StringUtils.HasTag(text, "VATop"))
				container.VerticalAlignment = VerticalAlignment.Top;
			else if (StringUtils.HasTag(text, "VABot"))
				container.VerticalAlignment = VerticalAlignment.Bottom;
			else
				container.VerticalAlignment = VerticalAlignment.Center;

			// Each style is on if either the cell tag or the column tag sets it.
			bool isBold = StringUtils.HasTag(text, "B") || colTags.Bold;
			bool isItalic = StringUtils.HasTag(text, "I") || colTags.Italic;
			bool isUnderline = StringUtils.HasTag(text, "U") || colTags.Underline;

			container.Margin = new Thickness(3);

			TextBlock textBlock = new TextBlock();
			textBlock.Typography.Capitals = FontCapitals.SmallCaps;
			textBlock.HorizontalAlignment = HorizontalAlignment.Left;
			textBlock.VerticalAlignment = VerticalAlignment.Center;
			textBlock.TextWrapping = TextWrapping.Wrap;
			// FColor falls back to DescColor and then black. A result with all four ARGB parts at
			// zero leaves the Tag unset.
			if (StringUtils.HasTag(text, "FColor"))
			{
				Color textColor = GraphicUtils.ColorFromString(StringUtils.GetTagValueStr(text, "FColor"), GraphicUtils.ColorFromString(layoutData.DescColor, Colors.Black));
				if (textColor.A > 0 || textColor.R > 0 || textColor.G > 0 || textColor.B > 0)
					textBlock.Tag = new TextBlockTag(textColor);
			}

			// Tags are stripped and the text cleaned. An empty result adds no inline, but the cell
			// border is still added. The S tag gives strikethrough, which wins over underline.
			if (!string.IsNullOrEmpty(text))
			{
				string cleanTextStr = StringUtils.CleanText(StringUtils.StripTags(text));
				if (!string.IsNullOrEmpty(cleanTextStr))
				{
					// The text starts at the maximum font size, set on the run so the layout font
					// does not replace it, and the Viewbox shrinks it to fit the cell.
					textBlock.Inlines.Add(new Run(cleanTextStr)
					{
						FontSize = maxFontSize,
						FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal,
						FontStyle = isItalic ? FontStyles.Italic : FontStyles.Normal,
						TextDecorations = StringUtils.HasTag(text, "S") ? TextDecorations.Strikethrough
							: isUnderline ? TextDecorations.Underline : null
					});
				}
			}

			container.Child = textBlock;

			// create cell border
			Border border = new Border();
			// The cell background comes from the BCG tag, else the layout BackColor, else
			// transparent.
			Color cellColor = GraphicUtils.ColorFromString(StringUtils.GetTagValueStr(text, "BCG"), GraphicUtils.ColorFromString(layoutData.BackColor, Colors.Transparent));
			// gridRow / 2 recovers the source row, since (2r+1)/2 is r, so the second, fourth and
			// later data rows are shaded. The factor is 1 minus lightness times 0.02, so a value
			// of 10 gives 0.8.
			if (layoutData.TableOddRowLightness > 0 && IsOdd(gridRow / 2))
			{
				float lightness = 1.0f - (float)(layoutData.TableOddRowLightness * 0.02);
				cellColor = GraphicUtils.ChangeLightness(cellColor, lightness);
			}

			border.Background = GraphicUtils.BrushFromColor(cellColor);
			border.SetValue(Grid.RowProperty, gridRow);
			border.SetValue(Grid.ColumnProperty, gridCol);
			border.SetValue(Grid.RowSpanProperty, rowCount * 2 - 1);
			border.SetValue(Grid.ColumnSpanProperty, colCount * 2 - 1);
			border.Child = container;

			grid.Children.Add(border);
		}

		/// <summary>
		/// Maps a source index to a grid index, skipping the separator tracks at even indices: 0
		/// gives 1 and 1 gives 3.
		/// </summary>
		private int ColToDataGridColIdx(int col)
		{
			return col * 2 + 1;
		}

		private int RowToDataGridRowIdx(int row)
		{
			return row * 2 + 1;
		}


		/// <summary>
		/// A CW value becomes a star width, so CW2 is twice as wide as CW1. An absent value, or one
		/// of zero or less, keeps the default width.
		/// </summary>
		private int CreateDataColDefinition(string colText)
		{
			ColumnDefinition colDef = new ColumnDefinition();

			// test if width is set from first row 
			int? cw = StringUtils.GetTagValue(colText, "CW");
			if (cw.HasValue)
				if (cw > 0)
				{
					double star = cw.Value;
					colDef.Width = new GridLength(star, GridUnitType.Star);
				}

			gridData.ColumnDefinitions.Add(colDef);

			return gridData.ColumnDefinitions.Count - 1;
		}

		/// <summary>
		/// Row height is applied in order, with the last one winning: TableRowHeigth in pixels,
		/// then RHPX in pixels, then RH in stars. RH is divided by 100, so RH50 gives 0.5*, half
		/// the height of an untagged 1* row.
		/// </summary>
		private int CreateDataRowDefinition(TextSurfaceLayoutData layoutData, string rowText)
		{
			RowDefinition rowDef = new RowDefinition();

			if (layoutData.TableRowHeigth > 0)
				rowDef.Height = new GridLength(layoutData.TableRowHeigth, GridUnitType.Pixel);

			gridData.RowDefinitions.Add(rowDef);

			int? rhpx = StringUtils.GetTagValue(rowText, "RHPX");
			if (rhpx.HasValue)
				if (rhpx > 0)
					rowDef.Height = new GridLength(rhpx.Value, GridUnitType.Pixel);


			int? rh = StringUtils.GetTagValue(rowText, "RH");
			if (rh.HasValue)
				if (rh > 0)
				{
					double star = rh.Value / 100.0;
					rowDef.Height = new GridLength(star, GridUnitType.Star);
				}

			return gridData.RowDefinitions.Count - 1;
		}

		/// <summary>
		/// Always adds a 2-pixel column but paints it only when filled. Grid limits a span to the
		/// existing rows, so a span of 100 draws the line down the whole table.
		/// </summary>
		private void CreateVerticalSeparator(bool filled, int row, int rowSpan, Color color)
		{
			ColumnDefinition sep1ColDef = new ColumnDefinition();
			sep1ColDef.Width = new GridLength(2, GridUnitType.Pixel);
			gridData.ColumnDefinitions.Add(sep1ColDef);
			if (filled)
				CreateSeparator(row, gridData.ColumnDefinitions.Count - 1, rowSpan, 1, color);
		}

		/// <summary>
		/// Same as the vertical case but adds a 2-pixel row; a column span of 100 reaches across
		/// the whole table.
		/// </summary>
		private void CreateHorizontalSeparator(bool filled, int col, int colSpan, Color color)
		{
			// first separator
			RowDefinition rowDef1 = new RowDefinition();
			rowDef1.Height = new GridLength(2, GridUnitType.Pixel);
			gridData.RowDefinitions.Add(rowDef1);
			if (filled)
				CreateSeparator(gridData.RowDefinitions.Count - 1, col, 1, colSpan, color);
		}

		private void CreateSeparator(int gridRow, int gridCol, int rowSpan, int colSpan, Color color)
		{
			Border border = new Border();
			border.Background = GraphicUtils.BrushFromColor(color);
			border.SetValue(Grid.RowProperty, gridRow);
			border.SetValue(Grid.ColumnProperty, gridCol);
			border.SetValue(Grid.RowSpanProperty, rowSpan);
			border.SetValue(Grid.ColumnSpanProperty, colSpan);
			gridData.Children.Add(border);
		}

		/// <summary>
		/// Same search as the overload below, with the found border discarded.
		/// </summary>
		private bool SeparatorExists(int gridRow, int gridCol, int gridRowSpan, int gridColSpan)
		{
			Border b = null;
			return SeparatorExists(gridRow, gridCol, gridRowSpan, gridColSpan, out b);
		}

		/// <summary>
		/// Scans every Border child for an exact match of position and spans, counting an unset
		/// span as 1. Because the match is exact, a full-length table separator with span 100 does
		/// not match a cell-sized query.
		/// </summary>
		private bool SeparatorExists(int gridRow, int gridCol, int gridRowSpan, int gridColSpan, out Border sepBorder)
		{
			sepBorder = null;

			foreach (UIElement child in gridData.Children)
			{
				if (child is Border)
				{
					Border childBorder = (Border)child;

					int childRow = (int)childBorder.GetValue(Grid.RowProperty);
					int childCol = (int)childBorder.GetValue(Grid.ColumnProperty);
					int? childRowSpan = (int?)childBorder.GetValue(Grid.RowSpanProperty);
					int childSpanRow = (childRowSpan.HasValue && childRowSpan > 0) ? childRowSpan.Value : 1;
					int? childColSpan = (int?)childBorder.GetValue(Grid.ColumnSpanProperty);
					int childSpanCol = (childColSpan.HasValue && childColSpan > 0) ? childColSpan.Value : 1;

					if (gridRow == childRow && gridRowSpan == childSpanRow && gridCol == childCol && gridColSpan == childSpanCol)
					{
						sepBorder = childBorder;
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// For each side named in the cell's border tag, this recolors a separator of exactly that
		/// size or lays a new one over the track. Left and top borders sit in the separator track
		/// just before the cell.
		/// </summary>
		private void SetBordersGrid(int gridDataRow, int gridDataCol, int gridDataRowSpan, int gridDataColSpan, CellBorders cellBorders, Color color)
		{
			if (cellBorders.Left)
			{
				if (SeparatorExists(gridDataRow, gridDataCol - 1, gridDataRowSpan, 1, out Border sepBorder))
					sepBorder.Background = GraphicUtils.BrushFromColor(color);
				else
					CreateSeparator(gridDataRow, gridDataCol - 1, gridDataRowSpan, 1, color);
			}

			if (cellBorders.Right)
			{
				// Right and bottom borders sit just past the whole merged span.
				if (SeparatorExists(gridDataRow, gridDataCol + gridDataColSpan, gridDataRowSpan, 1, out Border sepBorder))
					sepBorder.Background = GraphicUtils.BrushFromColor(color);
				else
					CreateSeparator(gridDataRow, gridDataCol + gridDataColSpan, gridDataRowSpan, 1, color);
			}

			if (cellBorders.Top)
			{
				if (SeparatorExists(gridDataRow - 1, gridDataCol, 1, gridDataColSpan, out Border sepBorder))
					sepBorder.Background = GraphicUtils.BrushFromColor(color);
				else
					CreateSeparator(gridDataRow - 1, gridDataCol, 1, gridDataColSpan, color);
			}

			if (cellBorders.Bottom)
			{
				if (SeparatorExists(gridDataRow + gridDataRowSpan, gridDataCol, 1, gridDataColSpan, out Border sepBorder))
					sepBorder.Background = GraphicUtils.BrushFromColor(color);
				else
					CreateSeparator(gridDataRow + gridDataRowSpan, gridDataCol, 1, gridDataColSpan, color);
			}


		}

		/// <summary>
		/// A linear scan over half-open ranges. A region at row 1, column 0 with RC2 and CC2 covers
		/// rows 1 and 2 and columns 0 and 1.
		/// </summary>
		private bool IsMerged(int row, int col)
		{
			foreach (MergedRegion region in MergedRegions)
			{
				if (row >= region.Row && row < (region.Row + region.RowCount) && col >= region.Col && col < (region.Col + region.ColCount))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// CC and RC default to 1, and the counts are returned either way. Only spans larger than
		/// one cell are recorded.
		/// </summary>
		private void CheckNewMerge(string text, int row, int col, out int rowCount, out int colCount)
		{
			colCount = StringUtils.GetTagValue(text, "CC", 1);
			rowCount = StringUtils.GetTagValue(text, "RC", 1);

			if (colCount <= 1 && rowCount <= 1)
				return;

			MergedRegions.Add(new MergedRegion(row, col, rowCount, colCount));
		}

		/// <summary>
		/// Any nonzero remainder counts as odd, so -1 is odd too.
		/// </summary>
		public static bool IsOdd(int value)
		{
			return (value % 2) != 0;
		}

		/// <summary>
		/// Clears the finished flag that IsFinished reports.
		/// </summary>
		public void Start()
		{
			LogWriter.Instance.Msg(region, this, "Start");

			isFinished = false;
		}

		/// <summary>
		/// Stop and WasHidden only forward to the background animator.
		/// </summary>
		public void Stop()
		{
			backImageAnimator.Stop();
		}

		public void WasHidden()
		{
			backImageAnimator.WasHidden();
		}

		/// <summary>
		/// Reported as a static surface with no duration, audio, error or speech text.
		/// </summary>
		public bool HasDuration { get => false; }
		public string GetSpeechText { get => ""; }
		public bool HasError { get => false; }

		public bool IsFinished(ulong lastPlayTC, ulong currentTC)
		{
			return isFinished;
		}


		public bool HasAudio { get => false; }
		public bool IsStatic { get => true; }
		public bool AnimationSupported { get => true; }

		/// <summary>
		/// Keeps the canvas width and the background image size equal to the host, and lets the
		/// helper place the grid from the region and the new height.
		/// </summary>
		private void mainCanv_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			canvas.Width = mainCanv.ActualWidth;
			surfaceHelper.SetGridWithMenuDistance(region, canvas, mainCanv.ActualHeight);
			image.Width = mainCanv.ActualWidth;
			image.Height = mainCanv.ActualHeight;
		}

		private SurfaceWithTextHelper surfaceHelper;
		private SurfaceWithTextHelper surfaceHelperDataGrid;
		private BackImageAnimator backImageAnimator;
		private bool isFinished;
		private int region;
		private static readonly string[] supExtensions = new string[0];
	}

	/// <summary>
	/// Side flags for a cell. They are all false unless the BR tag is present; a BR value of LT,
	/// for example, turns on left and top.
	/// </summary>
	public class CellBorders
	{
		public bool Left { get; }
		public bool Right { get; }
		public bool Top { get; }
		public bool Bottom { get; }

		public CellBorders(bool left, bool right, bool top, bool bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		public CellBorders(string cellText)
		{
			Left = false;
			Right = false;
			Top = false;
			Bottom = false;

			if (string.IsNullOrEmpty(cellText))
				return;

			string borders = StringUtils.GetTagValueStr(cellText, "BR");
			if (borders != null)
			{
				Left = borders.Contains("L");
				Right = borders.Contains("R");
				Top = borders.Contains("T");
				Bottom = borders.Contains("B");
			}
		}
	}

	/// <summary>
	/// A merged span given by its top-left source cell and its row and column counts.
	/// </summary>
	public class MergedRegion
	{
		public int Row { get; set; }
		public int Col { get; set; }
		public int RowCount { get; set; }
		public int ColCount { get; set; }

		public MergedRegion(int row, int col, int rowCount, int colCount)
		{
			Row = row;
			Col = col;
			RowCount = rowCount;
			ColCount = colCount;
		}

	}

	/// <summary>
	/// Per-column formatting defaults: centered and not bold, italic or underlined.
	/// </summary>
	public class ColumnDefinitionTags
	{
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public bool Underline { get; set; }

		public ColumnDefinitionTags()
		{
			HorizontalAlignment = HorizontalAlignment.Center;
			Bold = false;
			Italic = false;
			Underline = false;
		}
	}
}
