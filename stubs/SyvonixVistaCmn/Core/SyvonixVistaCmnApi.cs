// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Core
{
    public static class SyvonixVistaCmnApi
    {
        public class HostApplicationInfo
        {
            public HostApplicationInfo(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }

        /// <summary>
        /// The application hosting the library; its name keys the authenticity tokens.
        /// </summary>
        public static readonly HostApplicationInfo HostApplication = new HostApplicationInfo("SyvonixVista");

        /// <summary>
        /// Loads the library and opens one database connection, so that the first request does
        /// not pay for it.
        /// </summary>
        public static void Initialize()
        {
            new Query().Scalar("SELECT 1");
        }
    }
}
