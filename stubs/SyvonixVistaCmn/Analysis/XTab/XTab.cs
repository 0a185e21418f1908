// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using Category = SyvonixVistaCmn.Analysis.InterviewData.Category;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// Runs a cross-tab: a table per edge response (a single one without edges), row part and
    /// column part (each question on its own when its axis breaks), gathered in pages as the
    /// merge options ask: one page for everything, or a page per edge response (or edge
    /// question) and per row and column part. With a chart template the pages are charts, with
    /// the chart breaks and the calculations shown in charts. The calculations are the selected
    /// ones that show in the page type (else the selected ones, else counts).
    /// </summary>
    public class XTab : IXTab
    {
        private readonly IContext _context;
        private readonly XTabDefinition _definition;

        public XTab(IContext context, XTabDefinition definition)
        {
            _context = context;
            _definition = definition;
        }

        public Exception LastException { get; private set; }
        public IXTabResultPageCollection Pages { get; private set; }

        public bool Execute()
        {
            try
            {
                Pages = new XTabResultPageCollection(_definition, Run());
                return true;
            }
            catch (InvalidOperationException ex)
            {
                LastException = ex;
                return false;
            }
        }

        private List<XTabResultPage> Run()
        {
            List<IQuestion> rows = _definition.QuestionsInRow.ToList();
            List<IQuestion> columns = _definition.QuestionsInColumn.ToList();
            List<IQuestion> edges = _definition.QuestionsInEdge.ToList();
            if (rows.Count + columns.Count + edges.Count == 0)
            {
                throw new InvalidOperationException("error.noQuestionsDefined");
            }
            InterviewData data = new InterviewData(_context, _definition, rows.Concat(columns).Concat(edges));
            IMergeOptions options = _definition.Settings.MergeOptions;
            bool chart = _definition.ChartTemplate != null;
            List<Calculation> calculations = Calculations(chart);
            List<Tuple<int, Category>> edgeParts = edges.SelectMany((q, i) => data.Categories(q).Select(c => Tuple.Create(i, c))).ToList();
            if (edges.Count == 0 || options.Totals.Edge.Visible)
            {
                edgeParts.Insert(options.Totals.Edge.ShowAtBeginning ? 0 : edgeParts.Count, Tuple.Create(-1, edges.Count == 0 ? null : new Category(null, options.Totals.Edge.Caption, null, true)));
            }
            List<List<IQuestion>> rowParts = Parts(rows, chart ? options.Chart.OnePagePerQuestionInRow : options.Breaks.OnePagePerQuestionInRow);
            List<List<IQuestion>> columnParts = Parts(columns, chart ? options.Chart.OnePagePerQuestionInColumn : options.Breaks.OnePagePerQuestionInColumn);
            List<XTabResultPage> pages = new List<XTabResultPage>();
            Dictionary<string, XTabResultPage> byKey = new Dictionary<string, XTabResultPage>();
            for (int e = 0; e < edgeParts.Count; e++)
            {
                for (int r = 0; r < rowParts.Count; r++)
                {
                    for (int c = 0; c < columnParts.Count; c++)
                    {
                        int edgeKey = options.Breaks.OnePagePerResponseInEdge ? e : options.Breaks.OnePagePerQuestionInEdge ? edgeParts[e].Item1 : -1;
                        string key = options.Breaks.OnePageForEveryThing ? string.Empty : edgeKey + "," + r + "," + c;
                        XTabResultPage page;
                        if (!byKey.TryGetValue(key, out page))
                        {
                            byKey[key] = page = new XTabResultPage(Caption(rowParts[r], columnParts[c], edges), chart ? eXTabResultType.Chart : eXTabResultType.Table, _definition.TabStyle);
                            pages.Add(page);
                        }
                        page.Tables.Add(new XTabTable(data, options, edgeParts[e].Item2, rowParts[r], columnParts[c], calculations));
                    }
                }
            }
            return pages;
        }

        /// <summary>
        /// Tables show the calculations but the chart-only ones; charts those displayed in both
        /// or in charts only.
        /// </summary>
        private List<Calculation> Calculations(bool chart)
        {
            List<Calculation> selected = _definition.Settings.Calculations.OfType<Calculation>().Where(c => c.IsSelected && !c.IsHidden).ToList();
            List<Calculation> shown = selected.Where(c => chart ? c.Display == eCalculationDisplayType.Normal || c.Display == eCalculationDisplayType.ChartOnly
                : c.Display != eCalculationDisplayType.ChartOnly).ToList();
            return shown.Count > 0 ? shown : selected.Count > 0 ? selected
                : new List<Calculation> { (Calculation)CalculationFactory.GetCalculation(_context, (int)eCalculationCode.Count, null) };
        }

        private static List<List<IQuestion>> Parts(List<IQuestion> questions, bool oneEach)
        {
            return oneEach && questions.Count > 1 ? questions.Select(q => new List<IQuestion> { q }).ToList() : new List<List<IQuestion>> { questions };
        }

        /// <summary>
        /// The definition's title, else the row and column questions' shortcuts ("AGE x GENDER"),
        /// else the edge questions'.
        /// </summary>
        private string Caption(List<IQuestion> rows, List<IQuestion> columns, List<IQuestion> edges)
        {
            if (!string.IsNullOrEmpty(_definition.Title))
            {
                return _definition.Title;
            }
            string caption = string.Join(" x ", new[] { rows, columns }.Where(p => p.Count > 0).Select(p => string.Join(", ", p.Select(q => q.Shortcut))));
            return caption.Length > 0 ? caption : string.Join(", ", edges.Select(q => q.Shortcut));
        }
    }
}
