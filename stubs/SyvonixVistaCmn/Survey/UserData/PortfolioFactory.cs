// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Security.Cryptography;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Portfolios, their items and links, link layouts and themes. A getter by id gives the row
    /// of that id (deleted or not; null when there is none), or a new one for id 0.
    /// </summary>
    public static class PortfolioFactory
    {
        private const string TokenKey = "<PORTFOLIO_TOKEN_KEY_PLACEHOLDER>";

        public static IPortfolio GetPortfolio(IContext context, int id)
        {
            return Get(context, Table.Portfolios, id, row => new Portfolio(row));
        }

        /// <summary>
        /// The portfolios of the context's survey the user sees (its own and those shared with
        /// it), without their items.
        /// </summary>
        public static IPortfolioCollection GetPortfolioCollection(IContext context)
        {
            return new PortfolioJSONList(OfSurvey(context, Table.Portfolios).Select(row => new Portfolio(row).ToHashtable(null, false)));
        }

        public static IPortfolioItem GetPortfolioItem(IContext context, int id)
        {
            return Get(context, Table.PortfolioItems, id, row => new PortfolioItem(row));
        }

        /// <summary>
        /// Reads the options carried by a portfolio or portfolio item token; null when the token is invalid.
        /// </summary>
        public static Hashtable GetOptionsFromToken(string token)
        {
            return JSON.JsonDecode(new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid).Decrypt(token, TokenKey)) as Hashtable;
        }

        /// <summary>
        /// Makes a portfolio or portfolio item token carrying these options (an encrypted,
        /// URL-safe text), the reverse of GetOptionsFromToken.
        /// </summary>
        public static string GetToken(Hashtable options)
        {
            return new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid).Encrypt(JSON.JsonEncode(options), TokenKey);
        }

        public static IPortfolioExportOptions GetExportOptions()
        {
            return new PortfolioExportOptions();
        }

        /// <summary>
        /// Id 0 gives a new, unsaved link.
        /// </summary>
        public static IPortfolioLink GetPortfolioLink(IContext context, int id = 0)
        {
            return Get(context, Table.PortfolioLinks, id, row => new PortfolioLink(row));
        }

        /// <summary>
        /// The link (not deleted) of this link id, or null.
        /// </summary>
        public static IPortfolioLink GetPortfolioLink(IContext context, string linkId)
        {
            return DbObjectComposite.LoadWhere(context, Table.PortfolioLinks, "[LinkId]=@link AND [IsDeleted]=0", new Dictionary<string, object> { { "@link", linkId } })
                .Select(row => new PortfolioLink(row)).FirstOrDefault();
        }

        /// <summary>
        /// The links of the context's survey the user sees.
        /// </summary>
        public static IPortfolioLinkCollection GetPortfolioLinkCollection(IContext context)
        {
            return new PortfolioJSONList(OfSurvey(context, Table.PortfolioLinks).Select(row => new PortfolioLink(row).ToHashtable()));
        }

        public static IPortfolioLinkResource GetPortfolioLinkResource(IContext context)
        {
            return new PortfolioLinkResource();
        }

        public static IPortfolioLinkLayout GetLayout(IContext context, int id)
        {
            return Get(context, Table.PortfolioLinksLayouts, id, row => new PortfolioLinkLayout(row));
        }

        /// <summary>
        /// Every layout that is not deleted.
        /// </summary>
        public static IPortfolioLinkLayoutCollection GetLayoutCollection(IContext context)
        {
            return new PortfolioJSONList(DbObjectComposite.LoadWhere(context, Table.PortfolioLinksLayouts, "[IsDeleted]=0 ORDER BY [Id]", new Dictionary<string, object>())
                .Select(row => new PortfolioLinkLayout(row).ToHashtable()));
        }

        /// <summary>
        /// Id 0 gives a new, unsaved theme.
        /// </summary>
        public static IPortfolioLinkTheme GetTheme(IContext context, int id = 0)
        {
            return Get(context, Table.PortfolioLinksThemes, id, row => new PortfolioLinkTheme(row));
        }

        /// <summary>
        /// The themes the user sees (its own and those shared with it).
        /// </summary>
        public static IPortfolioLinkThemeCollection GetThemes(IContext context)
        {
            return new PortfolioJSONList(DbEntity.LoadVisible(context, Table.PortfolioLinksThemes).Select(row => new PortfolioLinkTheme(row).ToHashtable(false)));
        }

        private static T Get<T>(IContext context, ITableSchemaEntity schema, int id, Func<DbObjectComposite, T> create) where T : class
        {
            DbObjectComposite row = id == 0 ? new DbObjectComposite(context, schema) : DbObjectComposite.Load(context, schema, id);
            return row == null ? null : create(row);
        }

        private static List<DbObjectComposite> OfSurvey(IContext context, ITableSchemaEntity schema)
        {
            return DbEntity.LoadVisible(context, schema, "[SurveyId]=@survey", new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } });
        }
    }
}
