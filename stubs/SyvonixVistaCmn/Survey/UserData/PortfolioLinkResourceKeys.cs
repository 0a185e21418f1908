// Stand-in for the missing SyvonixVistaCmn library.
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The resources a link's page may have: a logo (an uploaded image, opening a URL), a
    /// favicon (an image), a header and a footer (texts) and a help link (a URL).
    /// </summary>
    public static class PortfolioLinkResourceKeys
    {
        private static readonly string[] Keys = { "logo", "favicon", "header", "footer", "help" };

        public static bool IsAvailableKey(string key)
        {
            return Keys.Contains(key);
        }

        public static bool IsRequireResourceId(string key)
        {
            return key == "logo" || key == "favicon";
        }

        public static bool IsRequireUrlFormatAction(string key)
        {
            return key == "logo" || key == "help";
        }
    }
}
