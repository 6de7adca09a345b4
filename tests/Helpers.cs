/*
 * Test helpers: a message box that records what it is asked to show, and waiting for a result.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Socket.SocketBase;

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
    }
}
