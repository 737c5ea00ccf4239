/*
 * Packages an exception and a message with a WebServiceConfig so they can be posted to a
 * crash-report web service or turned into readable text. The constructor is private, so instances
 * come from the static Create methods. Send uploads the report and records in Reported whether the
 * upload finished without throwing. GetCrashMessageData builds a text block from the same data.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace CrashHandler {
    public class Crash {
        public WebServiceConfig Config { get; private set; }
        public Boolean Reported { get; private set; }

        public Exception Exception {
            get;
            set;
        }

        public String Message {
            get;
            set;
        }

        /// <summary>
        /// With no config passed, WebServiceConfig.Default is read once here, so reassigning
        /// Default later does not affect this crash; if no default is registered either, Config
        /// stays null.
        /// </summary>
        private Crash(Exception exception, String message, WebServiceConfig config = null) {
            this.Exception = exception;
            this.Message = message;
            this.Config = config != null ? config : WebServiceConfig.Default;
            this.Reported = false;
        }

        /// <summary>
        /// Posts the report as form fields to {WebServiceUrl}/crashes/report and returns true only
        /// if UploadValues returned without throwing; any exception, such as a network or HTTP
        /// error, is swallowed and gives false.
        /// </summary>
        public Boolean Send() {
            using (var webClient = new WebClient()) {
                // Basic authentication header
                string authInfo = string.Format("api:{0}", Config.WebServiceKey);
                // The Basic credentials use the fixed user name api with the service key as
                // password, so key k1 is sent as the Base64 of api:k1.
                string authData = Convert.ToBase64String(Encoding.ASCII.GetBytes(authInfo));
                webClient.Headers[HttpRequestHeader.Authorization] = string.Format("Basic {0}", authData);

                try {
                    // submit crash report
                    string url = string.Format("{0}/crashes/report", Config.WebServiceUrl);
                    byte[] result = webClient.UploadValues(url, new NameValueCollection() {
                        { "product",        Config.ProductName      },
                        { "version",        Config.ProductVersion   },
                        { "service",        Config.ServiceName      },
                        { "platform",       Config.PlatformName     },
                        { "message",        Message                 },
                        { "stack_trace",    Exception.ToString()    }
                    });
                    this.Reported = true;
                }
                catch {
                    this.Reported = false;
                }
            }

            return this.Reported;
        }

        public static Crash Create(Exception ex, String message, WebServiceConfig config = null) {
            var crash = new Crash(ex, message, config);

            if (!WebServiceConfig.IsValid(crash.Config)) {
                return crash;
            }
            if (ex == null) {
                return crash;
            }

            return crash;
        }

        /// <summary>
        /// Copies the given config, or Default when none is passed, with only ServiceName replaced,
        /// so one registered config can report for several services.
        /// </summary>
        public static Crash Create(Exception ex, String message, string service, WebServiceConfig config = null) {
            if (config == null) {
                config = WebServiceConfig.Default;
            }

            return Crash.Create(ex, message, new WebServiceConfig(config, service));
        }

        /// <summary>
        /// Format index 0 is the newline. With a config the result is product, version, service and
        /// platform on separate lines, a blank line, the message, a blank line and the exception's
        /// ToString. Without a config only the message and exception text remain, separated by a
        /// blank line.
        /// </summary>
        public string GetCrashMessageData() {
            if (Config != null) {
                return string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{0}{5}{0}{0}{6}",
                    Environment.NewLine, Config.ProductName, Config.ProductVersion, Config.ServiceName,
                    Config.PlatformName, Message, Exception.ToString());
            }
            else {
                return string.Format("{1}{0}{0}{2}", Environment.NewLine,
                    Message, Exception.ToString());
            }
        }
    }
}
