using CalraRa.Utils;
using MibeFen.Utils;
using System;
using System.Reflection;
using System.Windows;

namespace CalraRa {
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window {
        public SplashWindow() {
            InitializeComponent();
            textBlockInfo.Text = VersionUtils.GetVersionString(Assembly.GetEntryAssembly());

            DateTime buildDate = SysUtilsLoc.GetBuildDate(DateTime.Now);
            textBlockCopyright.Text = string.Format("Copyright © 2010 - {0} Brightway Media", buildDate.Year);
        }
    }
}
