// Stand-in for the vendor's crash-report web service that CrashHandler.Crash.Send posts to (<WebServiceUrl>/crashes/report).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs
{
    public class CrashReportServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string authorization;
        public readonly string Url;
        public readonly List<Dictionary<string, string>> Reports = new List<Dictionary<string, string>>();

        public CrashReportServer(string address, int port, string key)
        {
            Url = string.Format("http://{0}:{1}", address, port);
            authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("api:" + key));
            listener.Prefixes.Add(Url + "/crashes/report/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch
            {
                return;
            }
            listener.BeginGetContext(Serve, null);
            if (context.Request.Headers["Authorization"] != authorization)
            {
                context.Response.StatusCode = 401;
            }
            else
            {
                var report = new Dictionary<string, string>();
                foreach (string field in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
                {
                    string[] pair = field.Split('=');
                    report[pair[0]] = Uri.UnescapeDataString(pair[1].Replace('+', ' '));
                }
                Reports.Add(report);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
