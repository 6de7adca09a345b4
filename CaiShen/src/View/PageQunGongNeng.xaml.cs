/*
 * Shows an empty page: the constructor only loads XAML holding a bare Grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CaiShen.View
{
    /// <summary>
    /// PageQunGongNeng.xaml 的交互逻辑
    /// </summary>
    public partial class PageQunGongNeng : Page
    {
        public PageQunGongNeng()
        {
            InitializeComponent();

        }

     
    }
}
