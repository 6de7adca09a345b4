/*
 * The main window: the two pages, each in a tab, and the switch for the new-draw sound.
 */
using System.Windows;

namespace CaiShen
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 新一期提示音
        /// </summary>
        public static bool tipNewPlay = true;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void TipNewPlay_Checked(object sender, RoutedEventArgs e)
        {
            tipNewPlay = true;
        }

        private void TipNewPlay_Unchecked(object sender, RoutedEventArgs e)
        {
            tipNewPlay = false;
        }
    }
}
