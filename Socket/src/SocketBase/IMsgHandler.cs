/*
 * Lets a connection hand each server reply back, with its title.
 */
namespace Socket.SocketBase
{
    internal interface IMsgHandler
    {
        /// <summary>
        /// 解析服务器返回的数据
        /// </summary>
        void ReceiveAnalyticDataToView(string data, string title);
    }
}
