using CalraRa.Layout;
using CalraRa.Utils;
using MibeFen.Config;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace CalraRa {
    /// <summary>
    /// The player's window: the layouts draw on the canvas, which is kept at the window's client
    /// size; the clock and the logo sit on the same canvas.
    /// </summary>
    public partial class MainWindow : Window {

        private bool fullScreenMode;
        private bool layoutBuilt;

        public MainWindow() {
            InitializeComponent();

            // ConfigManager reads everything from the data folder, so it is asked for once first.
            if (String.IsNullOrEmpty(RegistrySettings.DataPath)) {
                InputDialog dialog = new InputDialog(Translator.Instance.Translate("EnterContentDirectoryPrompt"));
                if (dialog.ShowDialog() != true || String.IsNullOrWhiteSpace(dialog.Answer)) {
                    Environment.Exit(0);
                }
                RegistrySettings.DataPath = dialog.Answer.Trim();
            }

            fullScreenMode = ConfigManager.Instance.GetFullScreen();
            if (fullScreenMode) {
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                WindowState = WindowState.Maximized;
            }

            LayoutManager.Instance.Set(canvas, clock, logo);
        }

        /// <summary>
        /// The layout is built once the window has its size, so the regions start from the real
        /// canvas size; the first resize also places the clock and the logo.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            LayoutManager.Instance.BuildLayout();
            LayoutManager.Instance.Start();
            LayoutManager.Instance.ResizeLayout();
            layoutBuilt = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            LayoutManager.Instance.KeyDown(sender, e);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e) {
            LayoutManager.Instance.KeyUp(sender, e);
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            LayoutManager.Instance.Stop(true);
        }

        public bool IsFullScreenMode() {
            return fullScreenMode;
        }

        private void root_SizeChanged(object sender, SizeChangedEventArgs e) {
            canvas.Width = root.ActualWidth;
            canvas.Height = root.ActualHeight;
            if (layoutBuilt) {
                LayoutManager.Instance.ResizeLayout();
            }
        }
    }
}
