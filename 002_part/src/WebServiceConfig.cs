/*
 * Holds the endpoint, key and product details a crash report is sent with, plus a process-wide
 * Default that crash code falls back to. The first config constructed becomes Default when none is
 * set, and RegisterDefault replaces it outright. IsValid checks only that a config exists and has
 * a URL and key. PlatformName is looked up from the operating system each time it is read.
 */
using System;
using System.Linq;
using System.Management; // add reference to NuGet package "System.Management"
using Microsoft.Win32;

namespace CrashHandler {
    public class WebServiceConfig {
        /// <summary>
        /// Shared fallback used when a crash is created without a config; it stays null until a
        /// config is constructed or registered.
        /// </summary>
        public static WebServiceConfig Default = null;

        public string WebServiceUrl;
        public string WebServiceKey;
        public string ProductName;
        public string ProductVersion;
        public string ServiceName;

        public string PlatformName {
            // Not cached, so each read opens the registry key again. If reading the registry
            // throws, it falls back to the Caption of the first WMI operating-system result. A
            // missing key or an empty WMI result gives Unknown.
            get {
                string platform;

                try {
                    // get info from registry
                    string keyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
                    string keyName = "ProductName";
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath)) {
                        platform = key == null ? "Unknown" : (string)key.GetValue(keyName);
                    }
                }
                catch (Exception e) {
                    // get info from WMI (which is much slower)
                    using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                    using (var results = searcher.Get()) {
                        object caption =
                            (from os in results.OfType<ManagementObject>()
                             select os.GetPropertyValue("Caption")).FirstOrDefault();
                        platform = caption == null ? "Unknown" : caption.ToString();
                    }
                }
                return platform;
            }
        }

        public WebServiceConfig(string url, string key, string product, string version, string service) {
            this.WebServiceUrl = url;
            this.WebServiceKey = key;
            this.ProductName = product;
            this.ProductVersion = version;
            this.ServiceName = service;

            // Only the first config ever built claims Default, so later configs, including
            // per-service copies, leave it untouched.
            if (WebServiceConfig.Default == null) {
                WebServiceConfig.Default = this;
            }
        }

        /// <summary>
        /// Copies URL, key, product and version from config and sets the new service name; with a
        /// null config every field stays null.
        /// </summary>
        public WebServiceConfig(WebServiceConfig config, string service) {
            if (config == null) {
                return;
            }

            this.WebServiceUrl = config.WebServiceUrl;
            this.WebServiceKey = config.WebServiceKey;
            this.ProductName = config.ProductName;
            this.ProductVersion = config.ProductVersion;
            this.ServiceName = service;

            if (WebServiceConfig.Default == null) {
                WebServiceConfig.Default = this;
            }
        }

        /// <summary>
        /// Only null checks are made, so empty strings for URL or key still count as valid.
        /// </summary>
        public static Boolean IsValid(WebServiceConfig config) {
            if (config == null) {
                return false;
            }
            else if (config.WebServiceUrl == null) {
                return false;
            }
            else if (config.WebServiceKey == null) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always replaces Default, even when one exists; when none exists, the constructor has
        /// already set it to this same object.
        /// </summary>
        public static void RegisterDefault(string url, string key, string product, string version, string service) {
            WebServiceConfig.Default = new WebServiceConfig(url, key, product, version, service);
        }
    }
}
