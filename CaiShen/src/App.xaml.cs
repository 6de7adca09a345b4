/*
 * Starts the program: connects to the server, then shows the main window.
 */
using System.Windows;
using CaiShen.API;
using Socket.SocketBase;
using Tools;

namespace CaiShen
{
    public partial class App : Application
    {
        /// <summary>
        /// The program's connection to the server, shared by every page.
        /// </summary>
        public static CaiShenApi CaiShenApi;

        /// <summary>
        /// Command line: [host] [port] [soft id], by default 127.0.0.1, the stand-in server's port
        /// 9527 and soft id 1.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var host = e.Args.Length > 0 ? e.Args[0] : "127.0.0.1";
            var port = e.Args.Length > 1 ? int.Parse(e.Args[1]) : 9527;
            var softId = e.Args.Length > 2 ? e.Args[2] : "1";
            try
            {
                CaiShenApi = new CaiShenApi(host, port, softId, new MsgBox());
            }
            catch (SockQuitException)
            {
                MessageBox.Show("无法连接服务器 " + host + ":" + port);
                Shutdown();
                return;
            }
            new MainWindow().Show();
        }
    }
}
