/*
 * A horizontal interactive menu control for one region, whose button layout is delegated to an
 * InteractiveMenuHelper built on the grid. RefreshRegionConfig loads the region's data and
 * RefreshRegionLayout loads its layout data, and both end in RefreshLayout, which reads
 * regionData. RefreshRegionConfig must therefore run before RefreshRegionLayout or RefreshLayout,
 * or RefreshLayout fails on a null regionData. RefreshButtons passes the buttons to the helper and
 * sizes the grid's columns to match them.
 */
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Layout;
using CalraRa.Surface.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CalraRa.Surface.InteractiveMenu
	{
	/// <summary>
	/// Interakcja z kontrolk¹ InteractiveMenuHorizUC.xaml
	/// </summary>
	public partial class InteractiveMenuHorizUC : UserControl
		{
		private int region;
		RegionData regionData;
		RegionLayoutData regionLayout;

		private InteractiveMenuHelper interactiveMenuHelper = null;
		internal InteractiveMenuHelper InteractiveMenuHelper
			{
			get { return interactiveMenuHelper; }
			}

		private string DEBUG_MSG_NAME = "InteractiveMenuHorizUC";

		public InteractiveMenuHorizUC(int region)
			{
			InitializeComponent();

			this.region = region;

			imageHome.Visibility = Visibility.Collapsed;
			imageBack.Visibility = Visibility.Collapsed;
			imageNext.Visibility = Visibility.Collapsed;

			interactiveMenuHelper = new InteractiveMenuHelper(grid);
			}

		/// <summary>
		/// Odœwie¿anie konfiguracji rejonu
		/// </summary>
		public void RefreshRegionConfig()
			{
			regionData = ConfigManager.Instance.GetRegionData(region);

			RefreshLayout();
			}

		/// <summary>
		/// Odœwie¿anie layoutu rejonu
		/// </summary>
		public void RefreshRegionLayout()
			{
			regionLayout = LayoutUtils.GetRegionLayoutData(region);

			RefreshLayout();
			}

		public void RefreshButtons(List<InteractiveButtonData> buttons, TextSurfaceLayoutData layoutData, int region)
		    {
			interactiveMenuHelper.PrepareMainMenuButtons(buttons,  layoutData, region);
			// Each column takes the button's own Width when it is positive, otherwise the layout's
			// ButtonWidth, plus 20. For example, widths 150 and 0 with a ButtonWidth of 120 give
			// col1 170, col2 140, and col22 140, because a missing third button also falls back to
			// the default.
			col1.Width = new GridLength((buttons.Count >0 ? (buttons[0].Width > 0 ? buttons[0].Width : layoutData.ButtonWidth) : layoutData.ButtonWidth) + 20);
			col2.Width = new GridLength((buttons.Count > 1 ? (buttons[1].Width > 0 ? buttons[1].Width : layoutData.ButtonWidth) : layoutData.ButtonWidth) + 20);
			col22.Width = new GridLength((buttons.Count > 2 ? (buttons[2].Width > 0 ? buttons[2].Width : layoutData.ButtonWidth) : layoutData.ButtonWidth) + 20);
			// col4 and col5 follow the first button whose MarginX is 4 or 5, and collapse to zero
			// width when no such button exists.
			var b = buttons.Where(n => n.MarginX == 4).FirstOrDefault();
			col4.Width = b != null ? new GridLength((b.Width > 0 ? b.Width : layoutData.ButtonWidth) + 20) : new GridLength(0);
			b = buttons.Where(n => n.MarginX == 5).FirstOrDefault();
			col5.Width = b != null ? new GridLength((b.Width > 0 ? b.Width : layoutData.ButtonWidth) + 20) : new GridLength(0);
			}

		/// <summary>
		/// Odœwie¿anie
		/// </summary>
		public void RefreshLayout()
			{
			TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);

			// The region's own menu layout replaces the region default only when it exists and has
			// UseThisInsteadDefaults set.
			if (regionData.menuSurfaceLayoutData != null)
				{
				if (regionData.menuSurfaceLayoutData.UseThisInsteadDefaults)
					{
					textSurfaceLayoutData = regionData.menuSurfaceLayoutData;
					}
				}

			interactiveMenuHelper.SetLayout(textSurfaceLayoutData);


			// ConvertFromString accepts color names or #-hex strings and throws on text it cannot
			// parse.
			Color backColor = (Color)ColorConverter.ConvertFromString(textSurfaceLayoutData.BackColor);
			image.Background = new SolidColorBrush(backColor);

			// The opacity is stored as a percentage, so 75 becomes 0.75.
			double opa = regionData.InteractiveMenuBackOpacity / 100.00;
			image.Opacity = opa;
			}

		private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
			{
			grid.Width = mainCanv.ActualWidth;
			grid.Height = mainCanv.ActualHeight;

			image.Width = mainCanv.ActualWidth;
			image.Height = mainCanv.ActualHeight;
			}
		}
	}
