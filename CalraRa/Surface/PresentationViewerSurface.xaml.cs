/*
 * Plays an XPS document page by page in a DocumentViewer, showing one page per timer interval with
 * a fade between pages. Open picks the layout and background, loads the document only when its
 * path differs from the one already loaded, and works out the page range and the interval. Start
 * shows the first page of the range and starts a DispatcherTimer; OnTick then advances the pages
 * and sets the finished flag after the last page of the document or range. Stop clears the timer
 * and the cached path, so the next Open loads the file again, and WasHidden detaches and closes
 * the document.
 */
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Surface.Helpers;
using Syncfusion.Presentation;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Xps.Packaging;

namespace CalraRa.Surface
{
  /// <summary>
  /// Interaction logic for PresentationViewerSurface.xaml
  /// </summary>
  public partial class PresentationViewerSurface : UserControl, ISurface
  {
    private int region = 0;
    private bool isFinished = false;
    
    /// <summary>
    /// Both bounds come from the item parameters and count from 1; 0 means from the first page or
    /// to the last page.
    /// </summary>
    private int fromPageNumber = 0;
    private int toPageNumber = 0;

    private XpsDocument inputDocument;
    private int currentPageIndex;
    
    /// <summary>
    /// Path of the loaded document; an Open with the same path keeps the current document instead
    /// of reopening it.
    /// </summary>
    private string currentFilename = "";

    private System.Windows.Threading.DispatcherTimer timer;

    /// <summary>
    /// Display time per page in milliseconds.
    /// </summary>
    private int sleepTime;
    

    public PresentationViewerSurface(int region)
    {
      InitializeComponent();

      this.region = region;
    }

    #region MediaControl interface

    public bool HasAudio
    {
      get { return false; }
    }

    public bool HasDuration
    {
      get { return true; }
    }

    public bool HasError
    {
      get { return false; }
    }

    public string GetSpeechText
    {
      get { return ""; }
    }

    public bool IsStatic
    {
      get { return false; }
    }

    public bool IsFinished(ulong lastPlayTC, ulong currentTC)
    {
      return isFinished;
    }

    public bool AnimationSupported
    {
      get { return true; }
    }

    public bool IsSupported(PlaylistItem playlistItem)
    {
      switch (playlistItem.PlaylistItemType)
      {
		case IxriTo.Enums.PlaylistItemType.XpsFile:
          return true;
      }
	  
      return false;
    }

    public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
    {
      TextSurfaceLayoutData layoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(this.region);
      if (playlistItem.textSurfaceLayoutData != null)
      {
        if (playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
        {
          layoutData = playlistItem.textSurfaceLayoutData;
        }
      }

      try
      {
        System.Drawing.Color bcgColor = GraphicUtils.ToDrawingColor(GraphicUtils.ColorFromString(layoutData.BackColor, System.Windows.Media.Colors.Transparent));
        // Transparent is passed as the fallback colour for the layout's BackColor.
        canvas.Background = GraphicUtils.BrushFromColor(GraphicUtils.ColorFromString(layoutData.BackColor, System.Windows.Media.Colors.Transparent));

        this.fromPageNumber = playlistItem.PlaylistItemTypeParam;
        this.toPageNumber = playlistItem.PlaylistItemTypeParam2;

        string fullFilename = Path.Combine(filesPath, playlistItem.FileName);
        // A missing file is thrown into the catch below, where it is logged and Open returns
        // false.
        if (!File.Exists(fullFilename))
        {
          throw new Exception("File not exists: " + fullFilename);
        }

        if (!this.currentFilename.Equals(fullFilename))
        {        
          inputDocument = new XpsDocument(fullFilename, FileAccess.Read);
          if (inputDocument != null)
          {
            documentViewer.Document = inputDocument.GetFixedDocumentSequence();

            documentViewer.HideScrollBars();
            documentViewer.HidePageShadows();           

            currentFilename = fullFilename;
          }
        }

        currentPageIndex = 0;

        // The item's own time wins unless it is 0, and anything under 2 s is raised to 2 s, e.g. 1
        // s gives a sleepTime of 2000 ms.
        int staticTime = defaultStaticDisplayTimeSec;
        if (playlistItem.StaticDisplayTimeSec != 0)
        {
          staticTime = playlistItem.StaticDisplayTimeSec;
        }

        if (staticTime < 2)
        {
          staticTime = 2;
        }
        sleepTime = staticTime * 1000;

        return true;
      }
      catch (Exception e)
      {
        LogWriter.Instance.Msg(e.ToString());
        return false;
      }
    }

    public void Start()
    {
      LogWriter.Instance.Msg(0, this, "Start", false);
      isFinished = false;

      // Converts the 1-based start page to an index, e.g. fromPageNumber 3 gives index 2, and 0
      // gives index 0.
      GoToPage(fromPageNumber > 0 ? fromPageNumber - 1 : 0);

      timer = new System.Windows.Threading.DispatcherTimer();
      timer.Tick += new EventHandler(OnTick);
      timer.Interval = TimeSpan.FromMilliseconds(sleepTime);
      timer.Start();
    }

    public void OnTick(Object sender, EventArgs e)
    {
      if (inputDocument == null) { return; }

      // Once the last page of the document or of the range (toPageNumber counts from 1, 0 or less
      // runs to the end) has had its full interval, the tick detaches the document and reports
      // finished.
      if (documentViewer.GetPageCount() <= currentPageIndex + 1
        || (toPageNumber > 0 && toPageNumber <= currentPageIndex + 1))
      {
        documentViewer.Document = null;
        timer.Stop();

        isFinished = true;

        return;
      }

      this.LoadNextPage();
    }

    private void LoadNextPage()
    {
      // The timer is stopped and restarted around the page change, so each new page gets a full
      // interval.
      timer?.Stop();

      currentPageIndex++;

      GoToPage(currentPageIndex, true);

      timer?.Start();
    }

    private void GoToPage(int pageNumber, bool withFade = false)
    { 
      // The index is stored even when it is out of range; in that case the viewer is not moved.
      currentPageIndex = pageNumber;
      if (pageNumber >= 0 && pageNumber <= (documentViewer.GetPageCount() - 1))
      {
        if (withFade)
        {
          // Fades out over 300 ms, changes the page when the fade ends, then fades back in over
          // 300 ms, so the switch uses 600 ms of the page's interval.
          var animation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
          animation.Completed += (s, e) =>
          {
            documentViewer.GoToPage(pageNumber + 1); // starts at 1            
            documentViewer.FitSizeToPage(0);

            var fadeInAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300));
            documentViewer.BeginAnimation(OpacityProperty, fadeInAnimation);
          };

          documentViewer.BeginAnimation(OpacityProperty, animation);
        }
        else
        {
          documentViewer.GoToPage(pageNumber + 1); // starts at 1
          documentViewer.FitSizeToPage(0);
        }
      }
    }

    public void Stop()
    {
      timer?.Stop();
      // Clearing the path forces the next Open to load the file again instead of reusing it.
      currentFilename = "";
      timer = null;
    }

    public void WasHidden()
    {
      // The viewer is detached from the document before the XPS package is closed.
      if (documentViewer.IsInitialized)
      {
        documentViewer.Document = null;
      }

      inputDocument?.Close();
      inputDocument = null;
    }
    #endregion

    private void mainCanv_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Keeps the canvas as wide as mainCanv and refits the current page whenever the size
      // changes.
      canvas.Width = mainCanv.ActualWidth;           

      CalraRa.Utils.GraphUtils.SetGridWithMenuDistance(region, canvas, this.mainCanv.ActualHeight);

      documentViewer.FitSizeToPage(0);
    }

  }
}
