// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class PortfolioFactory
    {
        public static IPortfolio GetPortfolio(IContext context, int id)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioCollection GetPortfolioCollection(IContext context)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioItem GetPortfolioItem(IContext context, int id)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        /// <summary>
        /// Reads the options carried by a portfolio or portfolio item token; null when the token is invalid.
        /// </summary>
        public static Hashtable GetOptionsFromToken(string token)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        /// <summary>
        /// Makes a portfolio or portfolio item token carrying these options, the reverse of
        /// GetOptionsFromToken.
        /// </summary>
        public static string GetToken(Hashtable options)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioExportOptions GetExportOptions()
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        /// <summary>
        /// Id 0 gives a new, unsaved link.
        /// </summary>
        public static IPortfolioLink GetPortfolioLink(IContext context, int id = 0)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLink GetPortfolioLink(IContext context, string linkId)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLinkCollection GetPortfolioLinkCollection(IContext context)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLinkResource GetPortfolioLinkResource(IContext context)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLinkLayout GetLayout(IContext context, int id)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLinkLayoutCollection GetLayoutCollection(IContext context)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        /// <summary>
        /// Id 0 gives a new, unsaved theme.
        /// </summary>
        public static IPortfolioLinkTheme GetTheme(IContext context, int id = 0)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }

        public static IPortfolioLinkThemeCollection GetThemes(IContext context)
        {
            throw new NotImplementedException("Portfolios, items, links, layouts and themes; portfolio sign-ins; the portfolio link page");
        }
    }
}
