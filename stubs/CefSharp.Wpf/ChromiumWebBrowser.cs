// Stand-in for the CefSharp browser (CefSharp.Wpf): no renderer and no script engine; Load reports the main frame loaded.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp
{
    /// <summary>Process-wide start of the browser engine; it must run before a browser control is used.</summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(Wpf.CefSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            IsInitialized = true;
            return true;
        }
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame)
        {
            Frame = frame;
        }

        public IFrame Frame { get; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings
    {
        public string BrowserSubprocessPath { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// A browser control that draws nothing. Load keeps the address and raises FrameLoadEnd for the main
    /// frame on a pool thread, as the engine does; scripts are not run, so their responses fail.
    /// </summary>
    public class ChromiumWebBrowser : Control, IDisposable
    {
        private volatile string address = "";

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public bool IsBrowserInitialized => Cef.IsInitialized && !IsDisposed;
        public bool IsDisposed { get; private set; }
        public bool CanExecuteJavascriptInMainFrame => false;
        public double ZoomLevel { get; set; }

        public void Load(string url)
        {
            address = url ?? "";
            IFrame frame = GetMainFrame();
            Task.Run(() => FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(frame)));
        }

        public IFrame GetMainFrame() => new MainFrame(address);

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null) =>
            Task.FromResult(new JavascriptResponse { Success = false, Message = "No script engine." });

        public void ExecuteScriptAsync(string script)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        private sealed class MainFrame : IFrame
        {
            public MainFrame(string url)
            {
                Url = url;
            }

            public bool IsMain => true;
            public string Url { get; }
        }
    }
}
