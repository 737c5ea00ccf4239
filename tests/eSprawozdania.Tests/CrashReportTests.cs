/*
 * Sends crash reports to the local CrashReportServer stub. A report with the matching key arrives
 * with its fields, while a wrong key or a port with no listener makes Send return false. A config
 * without URL or key is invalid, and Create with a service name keeps the URL and key.
 */
using System;
using System.Net;
using System.Net.Sockets;
using CrashHandler;
using Stubs;
using Xunit;

namespace eSprawozdania.Tests
{
    public class CrashReportTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port. The port is released before use, so it
        /// is known to be free only at the moment it is read.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static WebServiceConfig Config(string url, string key)
        {
            return new WebServiceConfig(url, key, "GaldeVo", "1.2 (Demo)", "GaldeVo e-Sprawozdania");
        }

        [Fact]
        public void SentCrashArrivesWithMessageStackTraceProductAndVersion()
        {
            // Record.Exception captures a real FormatException with a stack trace, whose ToString
            // must arrive unchanged as stack_trace.
            Exception ex = Record.Exception(() => int.Parse("brak"));
            using (var server = new CrashReportServer("127.0.0.1", FreePort(), "klucz"))
            {
                Crash crash = Crash.Create(ex, "Błąd", Config(server.Url, "klucz"));
                Assert.True(crash.Send());
                Assert.True(crash.Reported);
                var report = Assert.Single(server.Reports);
                Assert.Equal("Błąd", report["message"]);
                Assert.Equal(ex.ToString(), report["stack_trace"]);
                Assert.Equal("GaldeVo", report["product"]);
                Assert.Equal("1.2 (Demo)", report["version"]);
            }
        }

        [Fact]
        public void SendFailsWithWrongKeyOrNoServer()
        {
            var ex = new Exception("x");
            // Nothing listens on this port, since its listener was stopped, and the server below
            // gets another port.
            string url = "http://127.0.0.1:" + FreePort();
            using (var server = new CrashReportServer("127.0.0.1", FreePort(), "klucz"))
            {
                // The stub answers 401 when the key differs.
                Assert.False(Crash.Create(ex, "Błąd", Config(server.Url, "zly")).Send());
            }
            Assert.False(Crash.Create(ex, "Błąd", Config(url, "klucz")).Send());
        }

        [Fact]
        public void ConfigWithoutUrlOrKeyIsInvalid()
        {
            Assert.True(WebServiceConfig.IsValid(Config("http://127.0.0.1:1", "klucz")));
            Assert.False(WebServiceConfig.IsValid(Config(null, "klucz")));
            Assert.False(WebServiceConfig.IsValid(Config("http://127.0.0.1:1", null)));
        }

        [Fact]
        public void CreateWithServiceKeepsUrlAndKeyUnderNewService()
        {
            Crash crash = Crash.Create(new Exception("x"), "Błąd", "Aktualizacja", Config("http://127.0.0.1:1", "klucz"));
            Assert.Equal("http://127.0.0.1:1", crash.Config.WebServiceUrl);
            Assert.Equal("klucz", crash.Config.WebServiceKey);
            Assert.Equal("Aktualizacja", crash.Config.ServiceName);
        }
    }
}
