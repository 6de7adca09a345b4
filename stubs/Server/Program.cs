/*
 * Starts the stand-in for the maker's server: dotnet run --project stubs/Server -- [port]
 */
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public const int DefaultPort = 9527;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            port = new StandInServer(Console.Out).Start(port);
            Console.WriteLine("stand-in server on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
