/*
 * Lets the handler show messages without depending on a concrete UI.
 */
namespace Socket.SocketBase
{
    /// <summary>
    /// 消息提示接口
    /// </summary>
    public interface IMsgBox
    {
        void Show(string msg);

        /// <summary>
        /// Used for exception text and for replies with unknown titles.
        /// </summary>
        void Show(string v1, string v2, string msg);
    }
}
