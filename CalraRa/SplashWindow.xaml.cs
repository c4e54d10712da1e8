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
            Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
            textBlockInfo.Text = VersionUtils.GetVersionString(asm);

            DateTime buildDate = SysUtilsLoc.GetBuildDate(DateTime.Now);
            textBlockCopyright.Text = string.Format("Copyright © 2010 - {0} Brightway Media", buildDate.Year);
        }
    }
}
