// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Analysis;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// An item of a portfolio (table PortfolioItems): a cross-tab or raw data definition, kept as
    /// what it holds (AnalysisDefinition.ToStored) and rebuilt when read, or a section page's
    /// HTML.
    /// </summary>
    public class PortfolioItem : DbEntity, IPortfolioItem
    {
        private AnalysisDefinition _definition;

        public PortfolioItem(DbObjectComposite row) : base(row)
        {
            LoadingOptions = new Dictionary<string, ePortfolioItemLoadingType>();
        }

        public ePortfolioItemType Type { get { return (ePortfolioItemType)Row.GetInt("Type"); } set { Row["Type"] = (int)value; } }
        public int PortfolioId { get { return Row.GetInt("PortfolioId"); } set { Row["PortfolioId"] = value; } }
        public IDictionary<string, ePortfolioItemLoadingType> LoadingOptions { get; private set; }

        public IXTabDefinition Definition
        {
            get { return Type == ePortfolioItemType.XTab ? Stored(() => new XTabDefinition(Context)) : null; }
            set { _definition = (AnalysisDefinition)value; }
        }

        public IRawDataDefinition RawDataDefinition
        {
            get { return Type == ePortfolioItemType.RawData ? Stored(() => new RawDataDefinition(Context)) : null; }
            set { _definition = (AnalysisDefinition)value; }
        }

        public string SectionPageContent
        {
            get { return Type == ePortfolioItemType.SectionPage ? Row.GetString("Definition") : string.Empty; }
            set { Row["Definition"] = value; }
        }

        /// <summary>
        /// Stores the definition given (a new cross-tab or raw data item needs one), its
        /// temporary sub-populations by script; a new item goes last in its portfolio.
        /// </summary>
        public bool Save(IXTabDefinitionContext context)
        {
            if (_definition != null && Type != ePortfolioItemType.SectionPage)
            {
                Row["Definition"] = JSON.JsonEncode(_definition.ToStored(((XTabDefinitionContext)context).SubPopulations));
            }
            else if (Type != ePortfolioItemType.SectionPage && Id == 0)
            {
                return Fail("error.expectedDefinition");
            }
            if (Id == 0)
            {
                Row["Position"] = QueryFactory.GetQuery().Scalar("SELECT COALESCE(MAX([Position]), 0) + 1 FROM [PortfolioItems] WHERE [PortfolioId]=@portfolio",
                    new Dictionary<string, object> { { "@portfolio", PortfolioId } });
            }
            return Save();
        }

        public string ToJSON(JSONPortfolioSettings settings)
        {
            return JSON.JsonEncode(ToHashtable(settings));
        }

        /// <summary>
        /// Id, name, type, portfolio, survey, creator and deletion; the definition (a section
        /// page's HTML) when shown, the item's token for token sessions.
        /// </summary>
        public Hashtable ToHashtable(JSONPortfolioSettings settings)
        {
            Hashtable json = new Hashtable { { "id", Id }, { "name", Name }, { "type", (int)Type }, { "portfolioId", PortfolioId }, { "surveyId", SurveyId }, { "createdBy", CreatedBy }, { "isDeleted", IsDeleted } };
            if (settings != null && settings.OnlyWithToken)
            {
                Hashtable options = new Hashtable(settings.TokenOptions ?? new Hashtable());
                options["portfolioItem"] = Id;
                json["token"] = PortfolioFactory.GetToken(options);
            }
            else if (settings != null && settings.ShowDefinition)
            {
                AnalysisDefinition definition = (AnalysisDefinition)Definition ?? (AnalysisDefinition)RawDataDefinition;
                json["definition"] = definition == null ? (object)SectionPageContent : definition.ToHashtable(settings);
            }
            return json;
        }

        /// <summary>
        /// The definition given, or the one stored (read once), when it is of this kind.
        /// </summary>
        private T Stored<T>(Func<T> empty) where T : AnalysisDefinition
        {
            Hashtable stored = _definition == null ? JSON.JsonDecode(Row.GetString("Definition")) as Hashtable : null;
            if (stored != null)
            {
                _definition = empty();
                _definition.Restore(stored);
                _definition.PortfolioItemName = Name;
            }
            return _definition as T;
        }
    }
}
