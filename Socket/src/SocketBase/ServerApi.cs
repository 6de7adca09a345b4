/*
 * The TCP connection to the server. Each packet, both ways, is one UTF-8 JSON object
 * {"title": "...", "data": "..."} followed by the split string; data holds the JSON text of the
 * payload, or for a Fail reply the failure text. A request's title is the title of the reply that
 * answers it. A background thread reads the replies and hands each one to the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Socket.DataPackSend;

namespace Socket.SocketBase
{
    internal class ServerApi
    {
        /// <summary>
        /// The server ended this login because the account logged in on another connection.
        /// </summary>
        public event Action eventQuitLogin;

        private TcpClient _client;
        private NetworkStream _stream;
        private string _softId;
        private IMsgHandler _handler;
        private IMsgBox _msgBox;
        private string _splitStr;
        private object _sendLock = new object();
        //本连接登录的用户名
        private string _username;

        /// <summary>
        /// Connects to uri:port and starts the reading thread; throws SockQuitException when it
        /// cannot connect.
        /// </summary>
        public ServerApi(string uri, int port, string softId, IMsgHandler handler, IMsgBox msgBox, string splitStr)
        {
            try
            {
                _client = new TcpClient(uri, port);
            }
            catch (SocketException ex)
            {
                throw new SockQuitException("无法连接服务器 " + uri + ":" + port, ex);
            }
            _stream = _client.GetStream();
            _softId = softId;
            _handler = handler;
            _msgBox = msgBox;
            _splitStr = splitStr;
            var thread = new Thread(Receive);
            thread.IsBackground = true;
            thread.Name = "接收线程";
            thread.Start();
        }

        /// <summary>
        /// Keeps the bytes across reads and cuts a packet at each split string, so a packet split
        /// over reads, or a character split between them, arrives whole. Ends quietly when the
        /// connection is closed or lost.
        /// </summary>
        private void Receive()
        {
            var split = Encoding.UTF8.GetBytes(_splitStr);
            var buffer = new byte[4096];
            var pending = new List<byte>();
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(new ArraySegment<byte>(buffer, 0, read));
                    int end;
                    while ((end = CollectionsMarshal.AsSpan(pending).IndexOf(split)) >= 0)
                    {
                        var packet = Encoding.UTF8.GetString(pending.GetRange(0, end).ToArray());
                        pending.RemoveRange(0, end + split.Length);
                        Dispatch(packet);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// quitLogin raises eventQuitLogin; every other packet goes to the handler. An exception is
        /// shown with its title and data, and reading goes on.
        /// </summary>
        private void Dispatch(string packet)
        {
            string title = null;
            string data = packet;
            try
            {
                var json = JObject.Parse(packet);
                title = (string)json["title"];
                data = (string)json["data"];
                if (title == "quitLogin")
                {
                    if (eventQuitLogin != null)
                    {
                        eventQuitLogin();
                    }
                    return;
                }
                _handler.ReceiveAnalyticDataToView(data, title);
            }
            catch (Exception ex)
            {
                _msgBox.Show(ex.ToString(), title, data);
            }
        }

        /// <summary>
        /// Sends one request; on a closed or disposed connection it is dropped without throwing.
        /// </summary>
        internal void Send(string title, object data)
        {
            var packet = JsonConvert.SerializeObject(new { title = title, data = JsonConvert.SerializeObject(data) });
            var bytes = Encoding.UTF8.GetBytes(packet + _splitStr);
            lock (_sendLock)
            {
                try
                {
                    _stream.Write(bytes, 0, bytes.Length);
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Closes the connection, which ends the reading thread.
        /// </summary>
        public void ThreadDispose()
        {
            _client.Close();
        }

        public void Heartbeat()
        {
            Send("heartbeat", new { });
        }

        public void Login(string username, string password)
        {
            _username = username;
            Send("login", new { username, password });
        }

        public void vertifyCode(string soft_id, string phone)
        {
            Send("regsms", new { soft_id, phone });
        }

        public void registerPhone(string soft_id, string phone, string code, string password, string repassword, string membercode)
        {
            Send("phonereg", new { soft_id, phone, code, password, repassword, membercode });
        }

        public void Advertisement()
        {
            Send("ad", new { });
        }

        public void pwd(string username, string oldpassword, string newpassword, string repassword)
        {
            Send("pwd", new { username, oldpassword, newpassword, repassword });
        }

        public void retrieveThePassword(string username, string qq, string password, string repassword)
        {
            Send("retrieveThePassword", new RetrieveThePassword { username = username, qq = qq, password = password, repassword = repassword, soft_id = _softId });
        }

        public void register(string username, string password, string repassword, string qq, string code)
        {
            Send("reg", new Register { username = username, password = password, repassword = repassword, qq = qq, code = code, soft_id = _softId });
        }

        public void BuyRechangeCode()
        {
            Send("buyRechangeCode", new { });
        }

        public void rechargeCode(string code)
        {
            Send("rechargeCode", new { code });
        }

        public void scoreExDate(string days, string flag, string mealid)
        {
            Send("scoreExDate", new { days, flag, mealid });
        }

        public void membertime()
        {
            Send("membertime", new Membertime { username = _username });
        }

        public void HomePageData()
        {
            Send("HomePageXW", new { });
        }

        public void PopularityData()
        {
            Send("Popularity", new { });
        }

        public void OmissionAnalysisData(string lid, string planner, string phasecount)
        {
            Send("OmissionAnalysis", new { lid, planner, phasecount });
        }

        public void RetrievePassWordForPhone(string phone, string code, string password, string repassword, string soft_id)
        {
            Send("RetrievePassWordForPhone", new { phone, code, password, repassword, soft_id });
        }

        public void UploadPay(string img, string topUpType, string RealName)
        {
            Send("uploadPay", new { img, topUpType, RealName });
        }

        public void withdrawalInfors()
        {
            Send("withdrawalInfors", new { });
        }

        public void returnIntegral(string token, string username, string soft_id)
        {
            Send("returnIntegral", new { token, username, soft_id });
        }

        public void withdrawal(string amount, string topUpType)
        {
            Send("withdrawal", new { amount, topUpType });
        }

        public void LockUserPlayInfo()
        {
            Send("LockUserPlayInfo", new { });
        }

        public void SubordinateUserReturnRecord()
        {
            Send("SubordinateUserReturnRecord", new { });
        }

        public void GetSubordinateUser()
        {
            Send("GetSubordinateUser", new { });
        }
    }
}
