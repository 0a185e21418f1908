// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A link that opens a portfolio to visitors (table PortfolioLinks) through its LinkId, with
    /// a layout, a theme, resources and what the visitors may choose; those are kept as JSON in
    /// Definition, under the keys (and in the shape) savePortfolioLink reads.
    /// </summary>
    public class PortfolioLink : DbEntity, IPortfolioLink
    {
        private static readonly string[] EntityKeys = { "subPopulation", "level", "waves", "profileRows", "profileColumns", "profileEdges" };
        private readonly Dictionary<string, PortfolioLinkEntity> _entities;

        public PortfolioLink(DbObjectComposite row) : base(row)
        {
            Hashtable definition = JSON.JsonDecode(row.GetString("Definition")) as Hashtable ?? new Hashtable();
            _entities = EntityKeys.ToDictionary(key => key, key => new PortfolioLinkEntity(definition[key] as Hashtable));
            Resources = (definition["resources"] as Hashtable ?? new Hashtable()).Cast<DictionaryEntry>().Select(entry => (IPortfolioLinkResource)new PortfolioLinkResource((string)entry.Key, entry.Value as Hashtable)).ToList();
        }

        public string LinkId { get { return Row.GetString("LinkId"); } set { Row["LinkId"] = value; } }
        public string Description { get { return Row.GetString("Description"); } set { Row["Description"] = value; } }
        public int PortfolioId { get { return Row.GetInt("PortfolioId"); } set { Row["PortfolioId"] = value; } }
        public int DefaultPortfolioItemId { get { return Row.GetInt("DefaultPortfolioItemId"); } set { Row["DefaultPortfolioItemId"] = value; } }
        public int LayoutId { get { return Row.GetInt("LayoutId"); } set { Row["LayoutId"] = value; } }
        public int ThemeId { get { return Row.GetInt("ThemeId"); } set { Row["ThemeId"] = value; } }
        public double ExpireAt { get { return Row.GetDouble("ExpireAt"); } set { Row["ExpireAt"] = value; } }
        public IList<IPortfolioLinkResource> Resources { get; private set; }
        public IPortfolioLinkEntityBase SubPopulationEntity { get { return _entities["subPopulation"]; } }
        public IPortfolioLinkEntityBase LevelEntity { get { return _entities["level"]; } }
        public IPortfolioLinkEntityBase WavesEntity { get { return _entities["waves"]; } }
        public IPortfolioLinkEntityBase ProfileRowsEntity { get { return _entities["profileRows"]; } }
        public IPortfolioLinkEntityBase ProfileColumnsEntity { get { return _entities["profileColumns"]; } }
        public IPortfolioLinkEntityBase ProfileEdgesEntity { get { return _entities["profileEdges"]; } }

        /// <summary>
        /// A link needs a portfolio; one without a link id gets a random one, one without a
        /// layout the first layout. A link id is used by one link at a time.
        /// </summary>
        public override bool Save()
        {
            if (PortfolioId == 0)
            {
                return Fail("error.expectedPortfolioParam");
            }
            if (LinkId == string.Empty)
            {
                LinkId = Guid.NewGuid().ToString("N").Substring(0, 16);
            }
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@link", LinkId }, { "@id", Id } };
            if (DbObjectComposite.LoadWhere(Context, Table.PortfolioLinks, "[LinkId]=@link AND [IsDeleted]=0 AND [Id]<>@id", parameters).Count > 0)
            {
                return Fail("error.portfolioLinkIdAlreadyUsed");
            }
            if (LayoutId == 0)
            {
                LayoutId = DbObjectComposite.LoadWhere(Context, Table.PortfolioLinksLayouts, "[IsDeleted]=0 ORDER BY [Id]", parameters).Select(row => row.Id).FirstOrDefault();
            }
            Row["Definition"] = JSON.JsonEncode(Settings());
            return base.Save();
        }

        /// <summary>
        /// The link's fields, its resources and entities, the portfolio's items and the theme's
        /// stylesheet (what a visitor's page needs).
        /// </summary>
        public string ToJSON()
        {
            return JSON.JsonEncode(ToHashtable());
        }

        public Hashtable ToHashtable()
        {
            Hashtable json = Settings();
            json["id"] = Id;
            json["linkId"] = LinkId;
            json["name"] = Name;
            json["description"] = Description;
            json["surveyId"] = SurveyId;
            json["portfolio"] = PortfolioId;
            json["defaultPortfolioItem"] = DefaultPortfolioItemId;
            json["layout"] = LayoutId;
            json["theme"] = ThemeId;
            json["expireAt"] = ExpireAt > 0 ? DateTime.FromOADate(ExpireAt).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : (object)0;
            json["createdBy"] = CreatedBy;
            json["isDeleted"] = IsDeleted;
            Portfolio portfolio = PortfolioId == 0 ? null : PortfolioFactory.GetPortfolio(Context, PortfolioId) as Portfolio;
            json["items"] = portfolio == null ? new List<object>() : ((PortfolioItemCollection)portfolio.Items).ToList(null);
            IPortfolioLinkTheme theme = ThemeId == 0 ? null : PortfolioFactory.GetTheme(Context, ThemeId);
            json["stylesheet"] = theme == null || theme.IsDeleted ? string.Empty : theme.Definition;
            return json;
        }

        private Hashtable Settings()
        {
            Hashtable json = new Hashtable { { "resources", Resources.ToDictionary(r => r.Key, r => ((PortfolioLinkResource)r).ToHashtable()) } };
            foreach (KeyValuePair<string, PortfolioLinkEntity> entity in _entities)
            {
                json[entity.Key] = entity.Value.ToHashtable();
            }
            return json;
        }
    }
}
