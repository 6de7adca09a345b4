/*
 * Shows the text to share: the draw and the plan results of the page. While pushing is on, each
 * push of the page refreshes the text and copies it to the clipboard, to be pasted into QQ.
 */
using System;
using System.ComponentModel;
using System.Windows;
using CaiShen.View;
using Tools;

namespace CaiShen.ChildWindow
{
    public partial class ShareToQQWindow : Window
    {
        /// <summary>
        /// The page's draw and plan data are static, so the window reads them from the type.
        /// </summary>
        public ShareToQQWindow(PageQuanBuJiHua page)
        {
            InitializeComponent();
            PushToggle.IsChecked = PageQuanBuJiHua.QQPushing;
            PageQuanBuJiHua.eventPushQQData += PushQQData;
            IsVisibleChanged += (sender, e) => RefreshText();
        }

        private void RefreshText()
        {
            ShareText.Text = "第" + PageQuanBuJiHua.planNo + "期 开奖号码：" + PageQuanBuJiHua.planNum + Environment.NewLine + PageQuanBuJiHua.planData.ToStringToView();
        }

        private void PushToggle_Click(object sender, RoutedEventArgs e)
        {
            PageQuanBuJiHua.QQPushing = PushToggle.IsChecked == true;
        }

        private void PushQQData()
        {
            if (!PageQuanBuJiHua.QQPushing)
            {
                return;
            }
            ThreadHelper.ViewThreadExecute(() =>
            {
                RefreshText();
                Clipboard.SetText(ShareText.Text);
            });
        }

        /// <summary>
        /// The page keeps the one window and shows it again, so closing only hides it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
