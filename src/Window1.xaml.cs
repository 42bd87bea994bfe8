/*
 * A window with no code of its own, which MainWindow shows at its own position before an ISP
 * update and closes when further progress arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using static MainPage;
using System.Windows.Threading;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// Window1.xaml 的互動邏輯
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
