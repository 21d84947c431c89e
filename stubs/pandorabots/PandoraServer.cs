// Stand-in for the Pandora chat service, not the real service: an HTTP server on 127.0.0.1 that
// answers GET /pandora/talk-xml?botid=...&custid=...&input=... with a result XML whose that
// element is "You said: " and the input, and keeps a record of the requests it got.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace PandoraStandIn
{
    public class PandoraRequest
    {
        public string BotId;
        public string CustId;
        public string Input;
    }

    public class PandoraServer
    {
        int port;
        HttpListener listener;
        List<PandoraRequest> requests = new List<PandoraRequest>();

        public PandoraServer(int port)
        {
            this.port = port;
        }

        /// <summary>The address to give the bot as PandoraUrl.</summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + port + "/pandora/talk-xml"; }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/pandora/");
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>The requests got so far, in order.</summary>
        public PandoraRequest[] Requests
        {
            get
            {
                lock (requests)
                    return requests.ToArray();
            }
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return; // stopped
                }
                HttpListenerResponse response = context.Response;
                if (context.Request.Url.AbsolutePath != "/pandora/talk-xml")
                {
                    response.StatusCode = 404;
                    response.Close();
                    continue;
                }
                PandoraRequest request = new PandoraRequest();
                request.BotId = context.Request.QueryString["botid"];
                request.CustId = context.Request.QueryString["custid"];
                request.Input = context.Request.QueryString["input"];
                lock (requests)
                    requests.Add(request);

                // Any botid is answered with status 0, since this stub has no bots to look up.
                string xml = "<result status=\"0\" botid=\"" + SecurityElement.Escape(request.BotId) + "\" custid=\"" + SecurityElement.Escape(request.CustId) + "\">"
                    + "<input>" + SecurityElement.Escape(request.Input) + "</input>"
                    + "<that>" + SecurityElement.Escape("You said: " + request.Input) + "</that></result>";
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                response.ContentType = "text/xml; charset=UTF-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }
    }
}
