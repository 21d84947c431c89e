// Console front of the MSN stand-in server (see MsnServer.cs), not the real service:
// mono MsnStandIn.exe [port] (default 1863) listens on 127.0.0.1, sends each line read from
// standard input to the bot as a message from the contact, and prints each message body the bot
// sends back. It goes on serving after the end of standard input, until it is ended (Ctrl+C).
using System;
using System.Threading;

namespace MsnStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 1863;
            MsnServer server = new MsnServer(port);
            server.MessageFromBot += delegate(string body) { Console.WriteLine(body); };
            server.Start();
            Console.Error.WriteLine("MSN stand-in on 127.0.0.1:" + port + " (contact " + MsnServer.ContactEmail + ")");
            string line;
            while ((line = Console.ReadLine()) != null)
                server.SendFromContact(line);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
