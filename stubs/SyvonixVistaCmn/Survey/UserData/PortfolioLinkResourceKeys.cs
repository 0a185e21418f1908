// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class PortfolioLinkResourceKeys
    {
        public static bool IsAvailableKey(string key)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static bool IsRequireResourceId(string key)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static bool IsRequireUrlFormatAction(string key)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }
    }
}
