/*
 * Process-wide settings held in static fields: a file limit, the version string that windows add
 * to their titles, and the distributor and client configuration that windows read through Client,
 * such as its IsDemo flag.
 */
using JPK.Helpers;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace eSprawozdania
{
    static class AppConfig
    {
        internal static int MaxNumberOfFiles = 5;

        internal static readonly string version = String.Format("{0}.{1}", Assembly.GetExecutingAssembly().GetName().Version.Major, (Assembly.GetExecutingAssembly().GetName().Version.Minor));

        internal static DistributorConfig calvoVel = new DistributorConfig(
            "calvoVel",
            false,
            "www.vendor.example/sklep",
            "http://www.vendor.example/sklep"
        );

        /// <summary>
        /// Static initializers run in text order, so calvoVel must stay declared above this field
        /// or Client receives null.
        /// </summary>
        internal static ClientConfig Client = new ClientConfig(
            calvoVel,
            "Demo - e-Sprawozdania",
            new Dictionary<string, string>(){
                {"Bank w złotych (Demo)", "BankWZlotychDemo"}
            },
            new DateTime(9999, 12, 31),
            "YOUR_CLIENT_HASH",
            true
        );
    }
}
