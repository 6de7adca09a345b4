/*
 * Tests of the connection under UserBaseMsgHandler, with a listener of the test's own as the server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Socket.DataPackRecive;
using Socket.MsgHandler;
using Socket.SocketBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own listener, handler and
    /// server-side stream; the test itself plays the server, writing packets to `_server` and
    /// reading the handler's requests from it.
    /// </summary>
    public class ConnectionTests
    {
        private RecordingMsgBox _box = new RecordingMsgBox();
        private UserBaseMsgHandler _handler;
        /// <summary>
        /// Server end of the single connection the handler opened.
        /// </summary>
        private NetworkStream _server;

        public ConnectionTests()
        {
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The listener is already started, so the handler's connect is queued in its backlog
            // and can complete inside the constructor before AcceptTcpClient is called below.
            _handler = new UserBaseMsgHandler("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "7", _box);
            _server = listener.AcceptTcpClient().GetStream();
            // Only this one connection is wanted; stopping the listener leaves the accepted stream
            // open.
            listener.Stop();
        }

        /// <summary>
        /// Builds one wire frame: a JSON object whose data field is a string, so JSON passed as
        /// data arrives escaped inside it, followed by the "&amp;sup;" split string. Packet("ad",
        /// "{}") gives {"title":"ad","data":"{}"}&amp;sup;.
        /// </summary>
        private static byte[] Packet(string title, string data)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { title, data }) + "&sup;");
        }

        /// <summary>
        /// The next request the handler sent, read one byte at a time up to the split string.
        /// </summary>
        private string Request()
        {
            var bytes = new List<byte>();
            // The buffer is decoded again after every byte. An incomplete UTF-8 sequence at the
            // end decodes to a replacement character, so it cannot look like the ASCII split
            // string, and reading stops right after its final ';'.
            while (!Encoding.UTF8.GetString(bytes.ToArray()).EndsWith("&sup;"))
            {
                bytes.Add((byte)_server.ReadByte());
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        [Fact]
        public void RequestGoesOutUnderItsReplyTitleAndAReplyReachesItsEvent()
        {
            var ad = new TaskCompletionSource<StartAdvertising>();
            _handler.eventAdvertisement += a => ad.TrySetResult(a);
            _handler.register("张三", "pw", "pw", "12345", "");

            // The request nests its fields as a JSON string, in the order username, password,
            // repassword, qq, code, soft_id. The soft_id "7" comes from the constructor's third
            // argument, and the Chinese name goes out unescaped.
            Assert.Equal("{\"title\":\"reg\",\"data\":\"{\\\"username\\\":\\\"张三\\\",\\\"password\\\":\\\"pw\\\",\\\"repassword\\\":\\\"pw\\\",\\\"qq\\\":\\\"12345\\\",\\\"code\\\":\\\"\\\",\\\"soft_id\\\":\\\"7\\\"}\"}&sup;", Request());

            _server.Write(Packet("ad", "{\"url\":\"https://example.com/\",\"qq2\":[\"1\"]}"));
            Assert.Equal("https://example.com/", Wait.For(ad).url);
        }

        [Fact]
        public void PacketsSplitAcrossReadsOrSharingOneReadArriveWhole()
        {
            var pages = new BlockingCollection<HomePageData>();
            _handler.eventRecieveHomePageData += pages.Add;
            var bytes = Packet("HomePageXW", "{\"Disclaimer\":\"免责声明\"}").Concat(Packet("HomePageXW", "{\"Disclaimer\":\"第二条\"}")).ToArray();
            // The first read ends inside 免; the second holds the rest of that packet and all of the next.
            var cut = Array.IndexOf(bytes, Encoding.UTF8.GetBytes("免")[0]) + 1;

            _server.Write(bytes, 0, cut);
            // The pause makes it likely that the two writes reach the handler as separate reads.
            Thread.Sleep(300);
            _server.Write(bytes, cut, bytes.Length - cut);

            Assert.True(pages.TryTake(out var first, 5000));
            Assert.True(pages.TryTake(out var second, 5000));
            Assert.Equal("免责声明", first.Disclaimer);
            Assert.Equal("第二条", second.Disclaimer);
        }

        [Fact]
        public void ExceptionInAReplysHandlingIsShownAndReadingGoesOn()
        {
            var ad = new TaskCompletionSource<StartAdvertising>();
            _handler.eventAdvertisement += a => ad.TrySetResult(a);
            // "not json" cannot be parsed as this title's data, so handling it throws. The ad
            // packet written right after shows that the read loop survives the exception.
            _server.Write(Packet("Popularity", "not json"));
            _server.Write(Packet("ad", "{\"url\":\"u\"}"));

            // The box receives three parts: the exception text first, then the title and the raw
            // data.
            var shown = _box.WaitFor(m => m.Length == 3);
            Assert.Contains("JsonReaderException", shown[0]);
            Assert.Equal(new[] { "Popularity", "not json" }, shown[1..]);
            Assert.Equal("u", Wait.For(ad).url);
        }

        [Fact]
        public void QuitLoginRunsUserDueHandle()
        {
            var due = new TaskCompletionSource<bool>();
            // This is assigned rather than added with +=, so any earlier handler is replaced.
            _handler.evnetUserDueHandle = () => due.TrySetResult(true);
            _server.Write(Packet("quitLogin", "{}"));
            Assert.True(Wait.For(due));
        }

        [Fact]
        public void UnknownTitleIsShownWithItsData()
        {
            _server.Write(Packet("somethingNew", "{\"a\":1}"));
            // An unknown title is shown as title, data, and an empty third part.
            Assert.Equal(new[] { "somethingNew", "{\"a\":1}", "" }, _box.WaitFor(m => m.Length == 3));
        }

        [Fact]
        public void NoServerThrowsSockQuitException()
        {
            // Starting and stopping a listener yields a port that is free but has nothing
            // listening, so the handler's connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.Throws<SockQuitException>(() => new UserBaseMsgHandler("127.0.0.1", port, "7", _box));
        }

        [Fact]
        public void MalformedLoginIsShownAndRaisesNoLoginEvent()
        {
            var loggedIn = false;
            _handler.eventLogin += ok => loggedIn = true;
            // This calls the reply handling directly, with the data first and the title second,
            // bypassing the socket. "never" cannot be parsed as a time, so a FormatException is
            // shown and eventLogin is not raised.
            _handler.ReceiveAnalyticDataToView("{\"username\":\"a\",\"over_time\":\"never\"}", "login");
            var shown = _box.WaitFor(m => m.Length == 3);
            Assert.Contains("FormatException", shown[0]);
            Assert.Equal("login", shown[1]);
            Assert.False(loggedIn);
            // A new handler starts out expired, and the failed login leaves it that way.
            Assert.True(_handler.UserExpiry);
        }

        [Fact]
        public void RechargeCodeRaisesRechargeSuccessAndAsksForMembershipTime()
        {
            var recharged = new TaskCompletionSource<bool>();
            _handler.eventRechargeSuccess += () => recharged.TrySetResult(true);
            _handler.ReceiveAnalyticDataToView("{}", "rechargeCode");
            Assert.True(Wait.For(recharged));
            // After raising eventRechargeSuccess, handling the reply also sends a membertime
            // request out over the socket.
            Assert.StartsWith("{\"title\":\"membertime\"", Request());
        }
    }
}
