// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Analysis;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A named, ordered list of report items of a survey (cross-tabs, raw data listings, section
    /// pages), over its row of the Portfolios table.
    /// </summary>
    public class Portfolio : DbEntity, IPortfolio
    {
        private PortfolioItemCollection _items;

        public Portfolio(DbObjectComposite row) : base(row)
        {
        }

        public int ApplyTo { get { return Row.GetInt("ApplyTo"); } set { Row["ApplyTo"] = value; } }

        /// <summary>
        /// The items that are not deleted, by position.
        /// </summary>
        public IPortfolioItemCollection Items
        {
            get
            {
                return _items ?? (_items = new PortfolioItemCollection(DbObjectComposite.LoadWhere(Context, Table.PortfolioItems,
                    "[PortfolioId]=@portfolio AND [IsDeleted]=0 ORDER BY [Position], [Id]", new Dictionary<string, object> { { "@portfolio", Id } }).Select(row => new PortfolioItem(row))));
            }
        }

        public string ToJSON(JSONPortfolioSettings settings = null)
        {
            return JSON.JsonEncode(ToHashtable(settings, true));
        }

        public Hashtable ToHashtable(JSONPortfolioSettings settings, bool withItems)
        {
            Hashtable json = new Hashtable { { "id", Id }, { "name", Name }, { "surveyId", SurveyId }, { "applyTo", ApplyTo }, { "createdBy", CreatedBy }, { "isDeleted", IsDeleted } };
            if (withItems)
            {
                json["items"] = ((PortfolioItemCollection)Items).ToList(settings);
            }
            return json;
        }

        /// <summary>
        /// Puts the items (in the order given) just before or after the reference, which must not
        /// be one of them, and renumbers the positions.
        /// </summary>
        public bool MovePortfolioItems(List<int> portfolioItemIds, MoveDirection direction, IPortfolioItem reference)
        {
            if (portfolioItemIds.Contains(reference.Id))
            {
                return Fail("error.cannotMovePortfolioItemRelativeToItself");
            }
            List<IPortfolioItem> items = Items.ToList();
            List<IPortfolioItem> moved = portfolioItemIds.Distinct().Select(id => items.First(item => item.Id == id)).ToList();
            items.RemoveAll(moved.Contains);
            items.InsertRange(items.FindIndex(item => item.Id == reference.Id) + (direction == MoveDirection.After ? 1 : 0), moved);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string sql = string.Concat(items.Select((item, i) =>
            {
                parameters["@id" + i] = item.Id;
                parameters["@position" + i] = i + 1;
                return "UPDATE [PortfolioItems] SET [Position]=@position" + i + " WHERE [Id]=@id" + i + ";";
            }));
            Query query = QueryFactory.GetQuery();
            _items = null;
            return query.Execute(sql, parameters) >= 0 || Fail(new System.Exception("error.cannotSave", query.LastException));
        }

        /// <summary>
        /// A sheet per page of each cross-tab item and one per raw data item, computed with the
        /// options' sub-populations, waves and questions; section pages and items that fail give
        /// none.
        /// </summary>
        public IExportDataTableCollection ToDataTableCollection(IPortfolioExportOptions options)
        {
            ExportDataTableCollection sheets = new ExportDataTableCollection();
            ExportSettings settings = new ExportSettings(string.Empty, ExportSettings.eFormat.Excel, false) { SkipSummary = true };
            foreach (IPortfolioItem item in Items)
            {
                AnalysisDefinition definition = (AnalysisDefinition)item.Definition ?? (AnalysisDefinition)item.RawDataDefinition;
                if (definition == null)
                {
                    continue;
                }
                ((ItemProperties)definition.Properties).SubPopulationIds.AddRange(options.SubPopulationIds);
                definition.Waves = options.Waves ?? definition.Waves;
                XTabDefinition xtab = definition as XTabDefinition;
                if (xtab != null)
                {
                    xtab.QuestionsInRow = options.Rows ?? xtab.QuestionsInRow;
                    xtab.QuestionsInColumn = options.Columns ?? xtab.QuestionsInColumn;
                    xtab.QuestionsInEdge = options.Edges ?? xtab.QuestionsInEdge;
                    IXTab run = XTabFactory.GetXTab(Context, xtab);
                    if (run.Execute())
                    {
                        sheets.AddRange(run.Pages.ToDataTableCollection(settings));
                    }
                    continue;
                }
                IRawData rawData = RawDataFactory.GetRawData(Context, definition as RawDataDefinition, new RawDataSettings { PageSize = 0 });
                if (rawData.Execute())
                {
                    sheets.Add(rawData.Result.ResultToDataTable(settings));
                }
            }
            return sheets;
        }
    }
}
