// Stand-in for the missing SyvonixVistaCmn library.
using System.Web.Configuration;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// The site's appSettings (Web.config), read by key name; a missing key reads as "".
    /// </summary>
    public class AppSettings
    {
        public enum eKey
        {
            SyvonixPortalSharedKey,
            IntegratedAuthentication,
            AdministratorTestPassword
        }

        public enum eAJAXKey
        {
            AllowedDomains,
            SingleSignOnExpiration
        }

        private static readonly AppSettings Instance = new AppSettings();

        public static AppSettings GetInstance()
        {
            return Instance;
        }

        public string this[eKey key]
        {
            get { return Read(key.ToString()); }
        }

        public string this[eAJAXKey key]
        {
            get { return Read(key.ToString()); }
        }

        private static string Read(string key)
        {
            return WebConfigurationManager.AppSettings[key] ?? string.Empty;
        }
    }
}
