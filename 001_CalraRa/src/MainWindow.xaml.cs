using CalraRa.Utils;
using MibeFen.Config;
using System;
using System.Windows;

namespace CalraRa {
    /// <summary>
    /// The player's window: the layouts draw on the canvas, which is kept at the window's client
    /// size; the clock and the logo sit on the same canvas.
    /// </summary>
    public partial class MainWindow : Window {

        private bool fullScreenMode;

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
        }

        public bool IsFullScreenMode() {
            return fullScreenMode;
        }

        private void root_SizeChanged(object sender, SizeChangedEventArgs e) {
            canvas.Width = root.ActualWidth;
            canvas.Height = root.ActualHeight;
        }
    }
}
