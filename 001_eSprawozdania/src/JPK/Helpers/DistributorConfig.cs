/*
 * Holds a distributor's display settings, set once by the constructor: a name, whether a banner is
 * shown, and a link label with its URL.
 */
namespace JPK.Helpers
{
    class DistributorConfig
    {
        internal bool HasBanner;
        internal string Name;
        internal string UrlLabel;
        internal string Url;

        public DistributorConfig(string name, bool hasBanner, string urlLabel, string url)
        {
            HasBanner = hasBanner;
            Name = name;
            UrlLabel = urlLabel;
            Url = url;
        }
    }
}
