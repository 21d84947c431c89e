// Console front of the Pandora chat service stand-in (see PandoraServer.cs), not the real
// service: mono PandoraStandIn.exe [port] (default 18080) serves
// http://127.0.0.1:<port>/pandora/talk-xml until it is ended (Ctrl+C).
using System;
using System.Threading;

namespace PandoraStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 18080;
            PandoraServer server = new PandoraServer(port);
            server.Start();
            Console.WriteLine("Pandora stand-in at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
