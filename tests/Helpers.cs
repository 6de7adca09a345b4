/*
 * Test helpers: a message box that records what it is asked to show, the stand-in server that the
 * tests share, and waiting for a result.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Socket.MsgHandler;
using Socket.SocketBase;
using Stubs;

namespace Tests
{
    class RecordingMsgBox : IMsgBox
    {
        private BlockingCollection<string[]> _shown = new BlockingCollection<string[]>();

        public void Show(string msg)
        {
            _shown.Add(new[] { msg });
        }

        public void Show(string v1, string v2, string msg)
        {
            _shown.Add(new[] { v1, v2, msg });
        }

        /// <summary>
        /// The first message shown, now or within five seconds, that matches.
        /// </summary>
        public string[] WaitFor(Func<string[], bool> match)
        {
            while (_shown.TryTake(out var shown, 5000))
            {
                if (match(shown))
                {
                    return shown;
                }
            }
            throw new TimeoutException("no such message shown");
        }
    }

    /// <summary>
    /// The stand-in server that the tests share, started on a free port.
    /// </summary>
    static class Stand
    {
        private static StringWriter _console = new StringWriter();
        private static TextWriter _sms = TextWriter.Synchronized(_console);
        public static StandInServer Server = new StandInServer(_sms);
        public static int Port = Server.Start(0);
        private static int _count;

        public static UserBaseMsgHandler Handler(IMsgBox box = null)
        {
            return new UserBaseMsgHandler("127.0.0.1", Port, "1", box ?? new RecordingMsgBox());
        }

        /// <summary>
        /// A name or phone number that no other test uses.
        /// </summary>
        public static string NewName(string prefix)
        {
            return prefix + DateTime.Now.ToString("HHmmss") + System.Threading.Interlocked.Increment(ref _count).ToString("D3");
        }

        /// <summary>
        /// Asks a phone code and returns the one that the stand-in's SMS gateway prints for it.
        /// </summary>
        public static string SmsCode(UserBaseMsgHandler handler, string phone)
        {
            Func<MatchCollection> codes = () =>
            {
                lock (_sms)
                {
                    return Regex.Matches(_console.ToString(), "短信验证码 " + phone + " (\\d+)");
                }
            };
            var before = codes().Count;
            handler.sendVertifyCode("1", phone);
            Wait.Until(() => codes().Count > before);
            return codes()[before].Groups[1].Value;
        }
    }

    static class Wait
    {
        public static T For<T>(TaskCompletionSource<T> result, int seconds = 5)
        {
            if (!result.Task.Wait(TimeSpan.FromSeconds(seconds)))
            {
                throw new TimeoutException();
            }
            return result.Task.Result;
        }

        /// <summary>
        /// Subscribes to an event, sends the request and waits for the event's first value.
        /// </summary>
        public static T Reply<T>(Action<Action<T>> subscribe, Action request, int seconds = 5)
        {
            var result = new TaskCompletionSource<T>();
            subscribe(r => result.TrySetResult(r));
            request();
            return For(result, seconds);
        }

        public static T Take<T>(BlockingCollection<T> values, int seconds = 5)
        {
            if (!values.TryTake(out var value, TimeSpan.FromSeconds(seconds)))
            {
                throw new TimeoutException();
            }
            return value;
        }

        /// <summary>
        /// Polls until the condition holds, for up to the given seconds.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 5)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException();
                }
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
