/*
 * Shows a playlist item in an embedded CefSharp Chromium browser: inline HTML written to a temp
 * file, a YouTube video through its embed address, or a plain web address. Open loads the page and
 * resets the flags. Start marks the item as started, and the FrameLoadEnd handler marks the page
 * as loaded. TryStartScroll runs once both have happened, then either scrolls the page to the
 * bottom in small JavaScript steps or waits a fixed display time, and finally sets the flag that
 * IsFinished returns. Stop and Start bump a navigation counter, so a pass still awaiting when the
 * item changes leaves the new item's state alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using MibeFen;
using MibeFen.Logging;
using IxriTo.XmlTypes;
using IxriTo.Enums;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.IO;

namespace CalraRa.Surface
{
    /// <summary>
    /// Interaction logic for HtmlWidgetSurface.xaml
    /// </summary>
    public partial class HtmlWidgetSurface : UserControl, ISurface
    {
        /// <summary>
        /// Set when a duration item has been scrolled to its end, when the fixed display time has
        /// elapsed, or when scrolling is stopped. Start clears it again.
        /// </summary>
        private bool isFinished = false;

        public bool HasAudio
        {
            get
            {
                // Only YouTube items report audio. With no item open this is false.
                if (currentPlaylistItem == null || currentPlaylistItem.PlaylistItemType != PlaylistItemType.YoutubeFilm)
                {
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Pixels moved per scroll step. The defaults equal speed 1, and PrepareScrollParams
        /// overwrites them.
        /// </summary>
        private int ScrollStepY = 1;
        /// <summary>
        /// Delay in milliseconds between steps. For example, speed 1 gives 1 px every 50 ms (about
        /// 20 px/s), speed 2 gives 2 px per 45 ms (about 44 px/s), and speed 3 gives 2 px per 30 ms
        /// (about 67 px/s).
        /// </summary>
        private int ScrollMSecY = 50;
        /// <summary>
        /// Set by FrameLoadEnd, while _startReceived is set by Start. TryStartScroll needs both, so
        /// scrolling begins at whichever of the two events comes second.
        /// </summary>
        private bool _pageLoaded = false;
        private bool _startReceived = false;
        /// <summary>
        /// Keeps a second TryStartScroll pass from starting while one is already running.
        /// </summary>
        private bool _scrollStarted = false;
        /// <summary>
        /// Seconds to wait before finishing when the page fits without scrolling.
        /// </summary>
        private int contentDisplayTimeSec = 0;

        public bool HasDuration
        {
            get
            {
                // True only for HTML items whose Param2 is one of the ScrollToSiteEnd speeds.
                // These items end after one pass to the bottom, whereas the ScrollToTimeEnd modes
                // loop.
                if ((currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlUrl || currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlWidget)
                    && param2WithDuration.Contains(currentPlaylistItem.PlaylistItemTypeParam2))
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Records that Start opened the touch keyboard, so Stop closes it only in that case.
        /// </summary>
        private bool isOpenTabTip = false;

        public string GetSpeechText
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Both time codes are ignored, and the flag alone decides.
        /// </summary>
        public bool IsFinished(ulong lastPlayTC, ulong currentTC)
        {
            return isFinished;
        }

        public bool IsStatic
        {
            get
            {
                return false;
            }
        }

        public bool AnimationSupported
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Incremented by BumpNavigationToken. Async passes capture it and drop their result if it
        /// has changed by the time they resume.
        /// </summary>
        private int _navSeq = 0;                       // navigáció-generáció
        /// <summary>
        /// Cancelled and replaced on every bump.
        /// </summary>
        private CancellationTokenSource _navCts = new CancellationTokenSource();



        PlaylistItem currentPlaylistItem = null;

        /// <summary>
        /// Param2 values after which an item finishes once the bottom is reached. Any other Param2
        /// above zero loops from the top.
        /// </summary>
        HashSet<int> param2WithDuration = new HashSet<int>(new int[] { (int)ParamHtmlScroll.ScrollToSiteEndSpeed1, (int)ParamHtmlScroll.ScrollToSiteEndSpeed2, (int)ParamHtmlScroll.ScrollToSiteEndSpeed3 });


        public HtmlWidgetSurface()
        {
            InitializeComponent();
        }

        public bool IsSupported(PlaylistItem playlistItem)
        {
            // YouTube items are shown here as well, through the embed player.
            if (playlistItem.PlaylistItemType == PlaylistItemType.HtmlWidget ||
                playlistItem.PlaylistItemType == PlaylistItemType.HtmlUrl ||
                playlistItem.PlaylistItemType == PlaylistItemType.YoutubeFilm)
            {
                return true;
            }
            return false;
        }

        string currentItemGuid = string.Empty;
        private DateTime currentUriTime = DateTime.MinValue;

        /// <summary>
        /// Reloads only if nothing is open, the item differs, or more than three minutes have
        /// passed since the last load or start. Otherwise it logs, keeps the current page and
        /// returns true. It returns false only when an exception is thrown.
        /// </summary>
        public bool Open(PlaylistItem playlistItem, string filesPath, int defaultStaticDisplayTimeSec)
        {
            // Moves the address from FileName into ExtraDataString, which every branch below
            // loads. The caller's item object is changed in place.
            if (string.IsNullOrEmpty(playlistItem.ExtraDataString))
            {
                playlistItem.ExtraDataString = playlistItem.FileName;
                playlistItem.FileName = "";
            }



            try
            {
                if (currentPlaylistItem == null || currentPlaylistItem.IsDifferent(playlistItem, false) ||
                    currentUriTime.AddMinutes(3) < DateTime.Now)
                {
                    // Cleared so a new scroll pass waits for both the new page load and a new
                    // Start.
                    _scrollStarted = false;
                    _pageLoaded = false;
                    _startReceived = false;

                    // The item's own display time wins unless it is zero. For example, a default
                    // of 10 with an item value of 0 gives 10, and an item value of 25 gives 25.
                    contentDisplayTimeSec = defaultStaticDisplayTimeSec;
                    if (playlistItem.StaticDisplayTimeSec != 0)
                    {
                        contentDisplayTimeSec = playlistItem.StaticDisplayTimeSec;
                    }

                    switch (playlistItem.PlaylistItemType)
                    {
                        case PlaylistItemType.HtmlWidget:
                            // The file is named after the control's Name and is overwritten on
                            // each reload.
                            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), this.Name + ".html");

                            string html = playlistItem.Description; // az adatfolyam HTML tartalma
                            bool addHtml = false;
                            bool addBody = false;

                            // Wrapping happens only when neither the opening nor the closing tag
                            // appears, and the match is exact and case-sensitive. For example,
                            // "<p>Hi</p>" becomes "<html><body><p>Hi</p></body></html>", because
                            // body is added first and html goes around it.
                            if (!html.Contains("<html>") && !html.Contains("</html>"))
                            {
                                addHtml = true;
                            }
                            if (!html.Contains("<body>") && !html.Contains("</body>"))
                            {
                                addBody = true;
                            }

                            // Ha hiányzik a <body>, akkor betesszük a HTML köré
                            if (addBody)
                            {
                                html = "<body>" + html + "</body>";
                            }
                            if (addHtml)
                            {
                                html = "<html>" + html + "</html>";
                            }

                            // Elmentjük a HTML fájlt az ideiglenes útvonalra
                            System.IO.File.WriteAllText(path, html, System.Text.Encoding.UTF8);

                            // Betöltjük a kiírt HTML fájlt a webview-ba
                            ChromiumWebBrowser1.Load(path);

                            break;

                        case PlaylistItemType.YoutubeFilm:

                            Uri videoUri = new Uri(playlistItem.ExtraDataString);
                            string videoId = System.Web.HttpUtility.ParseQueryString(videoUri.Query).Get("v");
                            string embedUrl = $"https://www.youtube.com/embed/{videoId}?autoplay=1";
                            ChromiumWebBrowser1.Load(embedUrl);


                            break;

                        case PlaylistItemType.HtmlUrl:

                            ChromiumWebBrowser1.Load(playlistItem.ExtraDataString);

                            break;

                        default:

                            ChromiumWebBrowser1.Load(playlistItem.ExtraDataString);
                            break;
                    }

                    // kezdőpont
                    ScrollToPoint0();

                    // Stored only after Load has been called. PrepareScrollParams reads this
                    // field, so it must follow the assignment.
                    currentPlaylistItem = playlistItem;
                    currentItemGuid = playlistItem.GuidId;
                    currentUriTime = DateTime.Now;
                    PrepareScrollParams();

                    // Blocks the calling thread for one second before Open returns.
                    Thread.Sleep(1000);

                }
                else
                {
                    // Same item within the three-minute window, so the loaded page and its scroll
                    // state are kept.
                    LogWriter.Instance.Msg(-1, this, "Is open / no action: " + playlistItem.ExtraDataString, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any throw above, such as from the file write, Uri parsing or Load, ends up here.
                LogWriter.Instance.ExceptionLog(this.Name, ex);

                return false;
            }
        }

        /// <summary>
        /// Makes the browser visible, cancels any running pass, then marks the item as started. If
        /// the item uses a scroll mode and the control is loaded, scrolling is attempted now.
        /// Otherwise FrameLoadEnd starts it later, and TryStartScroll still checks _pageLoaded
        /// itself.
        /// </summary>
        public void Start()
        {

            LogWriter.Instance.Msg(-1, this, "Start", false);

            ChromiumWebBrowser1.Visibility = System.Windows.Visibility.Visible;

            // Sets isFinished and bumps _navSeq so an older pass drops out. isFinished is then
            // cleared on the next line.
            StopScrollingThread();

            isFinished = false;
            isOpenTabTip = false;
            _startReceived = true;

            if (ChromiumWebBrowser1.IsLoaded && currentPlaylistItem != null && currentPlaylistItem.PlaylistItemTypeParam2 > 0)
            {
                // scroll
                if (currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlUrl || currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlWidget)
                {
                    // ha már betöltötte a HtmlWidgetSurface, indítsuk a scroll-t
                    currentUriTime = DateTime.Now;
                    // The three-minute reload window in Open now counts from this start.
                    TryStartScroll();
                }
            }

            if (currentPlaylistItem != null)
            {
                if (currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlUrl || currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlWidget)
                {
                    // The ShowKeyboard parameter opens the on-screen touch keyboard for HTML
                    // items.
                    if (currentPlaylistItem.PlaylistItemTypeParam == (int)ParamHtml.ShowKeyboard)
                    {
                        WPFTabTip.TabTip.Open();
                        isOpenTabTip = true;
                    }
                }
            }
        }

        public void Stop()
        {
            // Bumps _navSeq and marks the item finished before the item is cleared below.
            StopScrollingThread();

            if (ChromiumWebBrowser1.IsBrowserInitialized)
            {

                // Replaces the playing YouTube page with the embed address built from the watch
                // address, without autoplay. For example, "watch?v=abc" becomes "embed/abc".
                if (currentPlaylistItem != null && currentPlaylistItem.PlaylistItemType == PlaylistItemType.YoutubeFilm)
                {
                    ChromiumWebBrowser1.Load(currentPlaylistItem.ExtraDataString.Replace("watch?v=", "embed/"));
                }

                // Clearing the item makes the next Open reload even the same item. This happens
                // only once the browser is initialized.
                currentItemGuid = string.Empty;
                currentPlaylistItem = null;
            }

            if (isOpenTabTip)
            {
                WPFTabTip.TabTip.Close();
                isOpenTabTip = false;
            }

        }

        /// <summary>
        /// Only hides the browser. The loaded page and any running pass are left as they are.
        /// </summary>
        public void WasHidden()
        {
            ChromiumWebBrowser1.Visibility = System.Windows.Visibility.Hidden;
        }

        [DllImport("kernel32")]
        private static extern ulong GetTickCount64();

        /// <summary>
        /// Maps Param2 to a step size and delay, and the SiteEnd and TimeEnd modes of the same
        /// speed share values. Any other value keeps the step and delay left from before, including
        /// those from a previous item.
        /// </summary>
        private void PrepareScrollParams()
        {
            if (currentPlaylistItem == null)
            {
                return;
            }

            switch (currentPlaylistItem.PlaylistItemTypeParam2)
            {
                case (int)ParamHtmlScroll.ScrollToSiteEndSpeed1:
                case (int)ParamHtmlScroll.ScrollToTimeEndSpeed1:
                    ScrollStepY = 1;
                    ScrollMSecY = 50;
                    break;
                case (int)ParamHtmlScroll.ScrollToSiteEndSpeed2:
                case (int)ParamHtmlScroll.ScrollToTimeEndSpeed2:
                    ScrollStepY = 2;
                    ScrollMSecY = 45;
                    break;
                case (int)ParamHtmlScroll.ScrollToSiteEndSpeed3:
                case (int)ParamHtmlScroll.ScrollToTimeEndSpeed3:
                    ScrollStepY = 2;
                    ScrollMSecY = 30;
                    break;
            }
        }

        /// <summary>
        /// Reacts to main-frame loads only. It waits 100 ms, hides the scrollbar, and applies zoom
        /// as Zoom / 2 (for example, Zoom 2 gives ZoomLevel 1). The event can arrive off the WPF
        /// thread, so the control and flags are updated through the Dispatcher. Exceptions are
        /// swallowed.
        /// </summary>
        private async void ChromiumWebBrowser1_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            if (!e.Frame.IsMain) return;



            try
            {
                await Task.Delay(100);
                await HideScrollbarAsync();

                Dispatcher.Invoke(() =>
                {
                    if (currentPlaylistItem != null)
                        ChromiumWebBrowser1.ZoomLevel = currentPlaylistItem.Zoom / 2d;
                });

                // csak akkor jelezzük, ha scrollozni kell
                if (currentPlaylistItem != null && currentPlaylistItem.PlaylistItemTypeParam2 > 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        _pageLoaded = true;
                        TryStartScroll();
                    });
                }
            }
            catch (Exception)
            {
            }

        }


        private async void TryStartScroll()
        {
            // A pass starts only when not already running, the page is loaded, and Start has been
            // received.
            if (_scrollStarted || !_pageLoaded || !_startReceived) return;
            _scrollStarted = true;
            // Stop and Start bump _navSeq; a pass they overtook leaves isFinished and the flag to
            // the item now shown.
            int seq = _navSeq;

            // A failed script evaluation counts as no scroll needed, so the fixed display time
            // path is taken.
            bool scrollNeeded = await IsScrollNeededAsync();
            if (scrollNeeded)
            {
                // The page rests at the top for 1.5 s before scrolling, and the bottom is held for
                // 1 s afterwards.
                await Task.Delay(1500);

                await SmoothScrollToBottomFromCSharpAsync();
                await Task.Delay(1000);
                // Runs only after the scroll loop has finished. The loop itself does not check
                // _navSeq.
                if (seq != _navSeq) return;

                // After Stop the item is null, which also counts as finished. The TimeEnd modes
                // take the else branch and loop, so this method never finishes them.
                if (currentPlaylistItem == null || param2WithDuration.Contains(currentPlaylistItem.PlaylistItemTypeParam2))
                {
                    isFinished = true;
                }
                else
                {
                    // visszaugrik vissza
                    ScrollToPoint0();
                    _scrollStarted = false;
                    // Called without await, so each loop runs as a fresh call. This pass returns
                    // at once, leaving the flag set by the new pass while it scrolls.
                    TryStartScroll();
                    return;
                }
            }
            else
            {
                // nincs scroll → fix megjelenítési idő
                await Task.Delay(contentDisplayTimeSec * 1000);
                if (seq != _navSeq) return;
                isFinished = true;
            }

            // Cleared so a later Start can run a new pass.
            _scrollStarted = false;
        }

        private async Task<bool> IsScrollNeededAsync()
        {
            bool result = false;
            string checkScrollScript = @"
                (function() {
                    let scrollHeight = document.documentElement.scrollHeight || document.body.scrollHeight;
                    let clientHeight = document.documentElement.clientHeight || document.body.clientHeight;
                    return scrollHeight > clientHeight;
                })();
            ";

            var checkScroll = await ChromiumWebBrowser1.EvaluateScriptAsync(checkScrollScript);

            // True only when the script succeeded and its result parses as true.
            if (checkScroll.Success && checkScroll.Result != null && bool.TryParse(checkScroll.Result.ToString(), out result) && result)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs at most 1000 rounds. Each round checks whether the bottom has been reached, scrolls
        /// one step, then waits, so each round makes two script calls. The cap allows at most 1000
        /// px at speed 1 and 2000 px at speeds 2 and 3. TryStartScroll ignores the returned value
        /// and treats either outcome as the end.
        /// </summary>
        private async Task<bool> SmoothScrollToBottomFromCSharpAsync()
        {
            const int maxIterations = 1000;
            bool endReached = false;

            for (int i = 0; i < maxIterations; i++)
            {
                // metódus - end ellenőrzése
                string checkScrollDoneScript = @"
                    (function () {
                        let scrollTop = document.documentElement.scrollTop || document.body.scrollTop;
                        let scrollHeight = document.documentElement.scrollHeight || document.body.scrollHeight;
                        let clientHeight = document.documentElement.clientHeight || document.body.clientHeight;
                        return (scrollTop + clientHeight >= scrollHeight - 5);
                    })();
                ";

                bool result = false;
                var checkScrollDone = await ChromiumWebBrowser1.EvaluateScriptAsync(checkScrollDoneScript);

                if (checkScrollDone.Success && checkScrollDone.Result != null && bool.TryParse(checkScrollDone.Result.ToString(), out result) && result)
                {
                   return true;
                }

                // metódus - scroll
                string scrollFromCsharpScript = $"window.scrollBy(0, {ScrollStepY});";

                await ChromiumWebBrowser1.EvaluateScriptAsync(scrollFromCsharpScript);

                await Task.Delay(ScrollMSecY);
            }

            return false;

        }

        private async Task HideScrollbarAsync()
        {
            // Hides the scrollbars and overflow, while window.scrollBy still moves the page.
            string hideScrollbarScript = @"
                (function() {
                    let style = document.createElement('style');
                    style.innerHTML = '::-webkit-scrollbar { display: none; } body { overflow: hidden; }';
                    document.head.appendChild(style);
                })();
            ";

            await ChromiumWebBrowser1.EvaluateScriptAsync(hideScrollbarScript);
        }

        private void ScrollToPoint0()
        {
            try
            {
                string scrollToPoint0Script = "window.scrollTo(0, 0);";


                // Fire-and-forget, so no result is awaited and only throws from the call itself
                // are logged.
                ChromiumWebBrowser1.ExecuteScriptAsync(scrollToPoint0Script);

            }
            catch (Exception ex)
            {
                LogWriter.Instance.ExceptionLog(this.Name, ex);
            }
        }

        /// <summary>
        /// Does not halt a running pass directly. The pass notices at its next _navSeq check and
        /// then returns without touching the flags.
        /// </summary>
        private void StopScrollingThread()
        {
            try
            {
                _scrollStarted = false;
                isFinished = true;
            }
            catch { }

            BumpNavigationToken();
            isFinished = true;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing while an HtmlUrl item is scrolling ends that item.
            if (ChromiumWebBrowser1.IsLoaded && currentPlaylistItem != null && currentPlaylistItem.PlaylistItemType == PlaylistItemType.HtmlUrl
                    && _scrollStarted)
            {
                isFinished = true;
            }
        }

        // --- Safe JS wrapper ---
        private async Task<CefSharp.JavascriptResponse> SafeEvalAsync(string js, TimeSpan? timeout = null)
        {
            try
            {
                // Returns null instead of throwing when the browser is disposed, has no JavaScript
                // context, or shows no page or about:blank. The default timeout is 3 s.
                if (ChromiumWebBrowser1.IsDisposed) return null;
                if (!ChromiumWebBrowser1.CanExecuteJavascriptInMainFrame) return null;

                // csak akkor eval-oljunk, ha van frame és nem about:blank
                var frame = ChromiumWebBrowser1.GetMainFrame();
                if (frame == null || string.IsNullOrEmpty(frame.Url) || frame.Url == "about:blank") return null;

                return await ChromiumWebBrowser1.EvaluateScriptAsync(js, timeout ?? TimeSpan.FromSeconds(3));
            }
            catch (ObjectDisposedException) { return null; }
            catch (InvalidOperationException) { return null; }
            catch (Exception ex)
            {
                LogWriter.Instance.Msg(-1, this, "SafeEvalAsync error: " + ex, false);
                return null;
            }
        }

        // --- Stop: menet alatti navigáció/await leállítása ---
        private void BumpNavigationToken()
        {
            try
            {
                // Cancel can throw on an already disposed source, which is ignored before the
                // source is replaced.
                _navCts.Cancel();
            }
            catch { }
            _navCts = new CancellationTokenSource();
            // The increment is atomic. Readers compare against a value captured earlier.
            System.Threading.Interlocked.Increment(ref _navSeq);
        }
    }
}
