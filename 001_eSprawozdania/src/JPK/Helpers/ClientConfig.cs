/*
 * Holds one client's settings, all set once by the constructor: a string-to-string report map,
 * licence end date, demo flag, distributor settings, name and password.
 */
using System;
using System.Collections.Generic;

namespace JPK.Helpers
{
    class ClientConfig
    {
        internal Dictionary<string, string> ReportsList;
        internal DateTime LicenseEndDate;
        internal bool IsDemo;
        internal DistributorConfig Distributor;
        internal string Name;
        internal string Password;

        /// <summary>
        /// Arguments are stored as given, without checks; isDemo defaults to false.
        /// </summary>
        public ClientConfig(DistributorConfig distributor, string name, Dictionary<string, string> reportsList, DateTime licenseEndDate, string password, bool isDemo = false)
        {
            ReportsList = reportsList;
            Name = name;
            IsDemo = isDemo;
            Distributor = distributor;
            LicenseEndDate = licenseEndDate;
            Password = password;
        }
    }
}
