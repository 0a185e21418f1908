// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// A page of a cross-tab's result: its tables, or their charts. Its title is the cross-tab's
    /// caption, followed by the edge response when the page holds one table of one.
    /// </summary>
    public class XTabResultPage : IXTabResultPage
    {
        private readonly ITabStyle _style;

        public XTabResultPage(string caption, eXTabResultType type, ITabStyle style)
        {
            Caption = caption;
            Type = type;
            _style = style;
            Tables = new List<XTabTable>();
        }

        public string Caption { get; private set; }
        public eXTabResultType Type { get; private set; }
        public List<XTabTable> Tables { get; private set; }

        public string Title
        {
            get { return Tables.Count == 1 && Tables[0].Edge != null ? Caption + " - " + Tables[0].Edge : Caption; }
        }

        /// <summary>
        /// The tables in HTML (classed with the tab style's root class), or for a chart page a
        /// canvas per table carrying its chart data.
        /// </summary>
        public string ResultToHTML()
        {
            string root = _style == null ? string.Empty : _style.RootClassName;
            return string.Concat(Tables.Select(t => Type == eXTabResultType.Table ? t.ToHtml(Caption, root)
                : "<canvas class=\"" + WebUtility.HtmlEncode(root) + "\" data-chart=\"" + WebUtility.HtmlEncode(JSON.JsonEncode(t.ToChartDictionary())) + "\"></canvas>"));
        }

        /// <summary>
        /// {"title", "type": "table", "tables": [...]} or {"title", "type": "chart", "charts": [...]}.
        /// </summary>
        public string ResultToJSON()
        {
            return JSON.JsonEncode(ToDictionary());
        }

        public IDictionary ToDictionary()
        {
            bool table = Type == eXTabResultType.Table;
            return new OrderedDictionary
            {
                { "title", Title },
                { "type", table ? "table" : "chart" },
                { table ? "tables" : "charts", Tables.Select(t => table ? t.ToDictionary() : t.ToChartDictionary()).ToList() }
            };
        }

        /// <summary>
        /// A sheet of the page's tables: the top-left header (??R??, ??C?? and ??ER?? replaced by
        /// the row and column questions and the edge response) and the column captions, then
        /// every table's rows.
        /// </summary>
        public IExportDataTable ToDataTable(IMergeOptions options)
        {
            XTabTable first = Tables[0];
            string topLeft = (options.Headers.TopLeft ?? string.Empty)
                .Replace("??ER??", first.Edge ?? string.Empty)
                .Replace("??R??", string.Join(", ", first.RowQuestions.Select(q => q.Shortcut)))
                .Replace("??C??", string.Join(", ", first.ColumnQuestions.Select(q => q.Shortcut)));
            ExportDataTable sheet = new ExportDataTable(Title, new[] { topLeft, string.Empty }.Concat(first.Columns.Select(c => c.Caption)));
            foreach (object[] row in Tables.SelectMany(t => t.ToSheetRows()))
            {
                sheet.Rows.Add(row);
            }
            return sheet;
        }
    }
}
