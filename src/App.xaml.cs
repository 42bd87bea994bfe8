/*
 * Starts the WPF application by copying any command-line arguments into the static Args array,
 * which MainWindow checks for the -s flag, and then opening MainWindow.
 */
using System;
using System.Linq;
using System.Windows;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null when no arguments are given, so every reader must check it for null.
        /// </summary>
        public static string[] Args;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (e.Args.Count() > 0)
            {
                Args = new string[e.Args.Count()];
                for (int i = 0; e.Args.Count() > i; i++)
                {
                    Args[i] = e.Args[i];
                }
            }


            Application.Current.StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
        }
    }
}
