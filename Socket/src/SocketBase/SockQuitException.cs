/*
 * Thrown by ServerApi's constructor when it cannot connect to the server.
 */
using System;

namespace Socket.SocketBase
{
    /// <summary>
    /// 连接服务器失败
    /// </summary>
    public class SockQuitException : Exception
    {
        public SockQuitException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
