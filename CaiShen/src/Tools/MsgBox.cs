/*
 * The program's IMsgBox: shows the handler's messages in a MessageBox.
 */
using System.Windows;
using Socket.SocketBase;

namespace Tools
{
    public class MsgBox : IMsgBox
    {
        public void Show(string msg)
        {
            MessageBox.Show(msg);
        }

        public void Show(string v1, string v2, string msg)
        {
            MessageBox.Show(v1 + "\n" + v2 + "\n" + msg);
        }
    }
}
