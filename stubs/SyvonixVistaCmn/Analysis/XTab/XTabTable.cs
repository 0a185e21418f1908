// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using Category = SyvonixVistaCmn.Analysis.InterviewData.Category;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// One table of a cross-tab, computed on the interviews of one edge response (all without
    /// edges): a column per column response and a total column; for each row question its
    /// total row (the interviews that answered it) and a row per response, each repeated per
    /// inner calculation (count, column %, row %, total %; the script one counts the interviews
    /// its script selects, as a % of those its base script selects when it has one), then a row
    /// per total calculation: the question's total count, its % of the column, and the mean,
    /// standard deviation, minimum, maximum and sum of the answers' values (InterviewData.Value).
    /// Suppression drops the responses counted under the threshold; sorting orders them by count.
    /// </summary>
    public class XTabTable
    {
        private readonly InterviewData _data;
        private readonly IMergeOptions _options;
        private readonly HashSet<int> _edge;

        public XTabTable(InterviewData data, IMergeOptions options, Category edge, IList<IQuestion> rows, IList<IQuestion> columns, List<Calculation> calculations)
        {
            _data = data;
            _options = options;
            _edge = edge == null ? null : edge.Interviews;
            Edge = edge == null ? null : edge.Caption;
            Calculations = calculations;
            RowQuestions = rows;
            ColumnQuestions = columns;
            Columns = columns.SelectMany(q => Ordered(_data.Categories(q), options.Suppressions.Column, options.Sortings.Column)).ToList();
            if (options.Totals.Column.Visible || Columns.Count == 0)
            {
                Columns.Insert(options.Totals.Column.ShowAtBeginning ? 0 : Columns.Count, new Category(null, options.Totals.Column.Caption, null, true));
            }
            Rows = new List<Row>();
            foreach (IQuestion question in rows.DefaultIfEmpty())
            {
                AddRows(question);
            }
        }

        public string Edge { get; private set; }
        public IList<IQuestion> RowQuestions { get; private set; }
        public IList<IQuestion> ColumnQuestions { get; private set; }
        public List<Calculation> Calculations { get; private set; }
        public List<Category> Columns { get; private set; }
        public List<Row> Rows { get; private set; }

        public IDictionary ToDictionary()
        {
            IDictionary json = new OrderedDictionary();
            if (Edge != null)
            {
                json["edge"] = Edge;
            }
            json["columns"] = Columns.Select(c => new OrderedDictionary
            {
                { "question", c.Question == null ? string.Empty : c.Question.Shortcut },
                { "caption", c.Caption },
                { "total", c.IsTotal }
            }).ToList();
            json["rows"] = Rows.Select(r => new OrderedDictionary
            {
                { "question", r.Question == null ? string.Empty : r.Question.Shortcut },
                { "caption", r.Caption },
                { "calculation", r.Calculation.Name },
                { "code", r.Calculation.Code },
                { "total", r.IsTotal },
                { "values", r.Values.Select(v => v.HasValue ? Math.Round(v.Value, 4) : v).ToList() }
            }).ToList();
            return json;
        }

        /// <summary>
        /// The data of a chart: a label per row but the total rows, a data set per column.
        /// </summary>
        public IDictionary ToChartDictionary()
        {
            List<Row> rows = Rows.Where(r => !r.IsTotal).ToList();
            IDictionary json = new OrderedDictionary();
            if (Edge != null)
            {
                json["edge"] = Edge;
            }
            json["labels"] = rows.Select(r => Calculations.Count > 1 ? r.Caption + " - " + r.Calculation.Name : r.Caption).ToList();
            json["datasets"] = Columns.Select((c, i) => new OrderedDictionary
            {
                { "label", c.Caption },
                { "data", rows.Select(r => r.Values[i].HasValue ? Math.Round(r.Values[i].Value, 4) : r.Values[i]).ToList() }
            }).ToList();
            return json;
        }

        /// <summary>
        /// The table in HTML, each value written with its calculation's number formatting.
        /// </summary>
        public string ToHtml(string title, string rootClass)
        {
            bool calculationColumn = _options.Captions.ShowCalculationCaptions && Calculations.Count > 1;
            int labels = calculationColumn ? 2 : 1;
            StringBuilder html = new StringBuilder("<table class=\"" + WebUtility.HtmlEncode(rootClass) + "\"><caption>" + WebUtility.HtmlEncode(title + (Edge == null ? string.Empty : " - " + Edge)) + "</caption><thead>");
            if (_options.Captions.ShowQuestionCaptionsInColumn && ColumnQuestions.Count > 0)
            {
                html.Append("<tr><th colspan=\"" + labels + "\"></th>");
                for (int i = 0; i < Columns.Count; i++)
                {
                    int span = Columns.Skip(i).TakeWhile(c => c.Question == Columns[i].Question).Count();
                    html.Append("<th colspan=\"" + span + "\">" + WebUtility.HtmlEncode(Columns[i].Question == null ? string.Empty : Columns[i].Question.Caption) + "</th>");
                    i += span - 1;
                }
                html.Append("</tr>");
            }
            html.Append("<tr><th colspan=\"" + labels + "\">" + WebUtility.HtmlEncode(_options.Headers.TopLeft) + "</th>");
            html.Append(string.Concat(Columns.Select(c => "<th" + (c.IsTotal ? " class=\"total\"" : string.Empty) + ">" + WebUtility.HtmlEncode(c.Caption) + "</th>")));
            html.Append("</tr></thead><tbody>");
            IQuestion question = null;
            foreach (Row row in Rows)
            {
                if (row.Question != question && row.Question != null && _options.Captions.ShowQuestionCaptionsInRow)
                {
                    html.Append("<tr class=\"question\"><th colspan=\"" + (labels + Columns.Count) + "\">" + WebUtility.HtmlEncode(row.Question.Caption) + "</th></tr>");
                }
                question = row.Question;
                html.Append("<tr" + (row.IsTotal ? " class=\"total\"" : string.Empty) + "><th>" + WebUtility.HtmlEncode(row.Caption) + "</th>");
                html.Append(calculationColumn ? "<th>" + WebUtility.HtmlEncode(row.Calculation.Name) + "</th>" : string.Empty);
                html.Append(string.Concat(row.Values.Select(v => "<td>" + WebUtility.HtmlEncode(Format(row.Calculation.NumberFormatting, v)) + "</td>")));
                html.Append("</tr>");
            }
            html.Append("</tbody>");
            if (!string.IsNullOrEmpty(_options.Headers.Footnote))
            {
                html.Append("<tfoot><tr><td colspan=\"" + (labels + Columns.Count) + "\">" + WebUtility.HtmlEncode(_options.Headers.Footnote) + "</td></tr></tfoot>");
            }
            return html.Append("</table>").ToString();
        }

        /// <summary>
        /// The rows of a sheet: the caption, the calculation and the values rounded to the
        /// calculation's decimals.
        /// </summary>
        public IEnumerable<object[]> ToSheetRows()
        {
            return Rows.Select(r => new object[] { r.Caption, r.Calculation.Name }.Concat(r.Values.Select(v =>
                v.HasValue ? (object)Math.Round(v.Value, Digits(r.Calculation.NumberFormatting)) : null)).ToArray());
        }

        /// <summary>
        /// A value as the formatting writes it: its digits (-1: up to 2), percent sign,
        /// parentheses, and the texts replacing zero and values under the small threshold.
        /// </summary>
        private static string Format(INumberFormatting formatting, double? value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (formatting.EnableZeroReplacement && value.Value == 0)
            {
                return formatting.ReplaceZeroBy;
            }
            if (formatting.EnableSmallReplacement && value.Value != 0 && Math.Abs(value.Value) < formatting.SmallThreshold)
            {
                return formatting.ReplaceSmallBy;
            }
            string text = value.Value.ToString(formatting.Digits < 0 ? "0.##" : "F" + Digits(formatting), CultureInfo.InvariantCulture) + (formatting.PercentageSign ? "%" : string.Empty);
            return formatting.Parenthesis ? "(" + text + ")" : text;
        }

        private static int Digits(INumberFormatting formatting)
        {
            return formatting.Digits < 0 ? 2 : Math.Min(15, formatting.Digits);
        }

        private IEnumerable<Category> Ordered(List<Category> categories, IMergeOptionsSuppression suppression, int sort)
        {
            IEnumerable<Category> kept = categories.Where(c => !suppression.Activate || Count(c.Interviews) >= suppression.ThresholdValue);
            return sort == 1 ? kept.OrderByDescending(c => Count(c.Interviews)) : sort == 2 ? kept.OrderBy(c => Count(c.Interviews)) : kept;
        }

        private void AddRows(IQuestion question)
        {
            HashSet<int> answered = question == null ? null : new HashSet<int>(_data.Of(question.Id).Keys);
            List<Category> categories = question == null ? new List<Category>()
                : Ordered(_data.Categories(question), _options.Suppressions.Row, _options.Sortings.Row != 0 ? _options.Sortings.Row : question.Settings.Sort).ToList();
            if (_options.Totals.Row.Visible || categories.Count == 0)
            {
                categories.Insert(_options.Totals.Row.ShowAtBeginning ? 0 : categories.Count, new Category(question, _options.Totals.Row.Caption, answered, true));
            }
            foreach (Category category in categories)
            {
                foreach (Calculation calculation in Calculations.Where(c => c.GetCalculationType() == eCalculationType.Inner))
                {
                    Rows.Add(new Row(question, category.Caption, calculation, category.IsTotal, Columns.Select(c => Value(calculation, question, answered, category, c)).ToArray()));
                }
            }
            foreach (Calculation calculation in Calculations.Where(c => question != null && c.GetCalculationType() == eCalculationType.Total))
            {
                Rows.Add(new Row(question, calculation.Name, calculation, false, Columns.Select(c => Value(calculation, question, answered, null, c)).ToArray()));
            }
        }

        /// <summary>
        /// A calculation's value at a row (null for a total calculation) and a column: the code of
        /// the total row or column where it is one, none where the calculation is not shown.
        /// </summary>
        private double? Value(Calculation calculation, IQuestion question, HashSet<int> answered, Category row, Category column)
        {
            bool totalRow = row != null && row.IsTotal;
            if (totalRow ? !calculation.IsRow : column.IsTotal ? !calculation.IsColumn : row != null && !calculation.IsCrossTab)
            {
                return null;
            }
            int code = calculation[totalRow ? eSubCalculationIndex.ForRows : column.IsTotal ? eSubCalculationIndex.ForColumns : eSubCalculationIndex.ForSummary].CalculationCode;
            if (CalculationFactory.GetCalculationType(code) == eCalculationType.Total)
            {
                return Statistic((eCalculationCode)code, question, answered, column.Interviews);
            }
            HashSet<int> interviews = row == null ? answered : row.Interviews;
            double cell = Count(interviews, column.Interviews);
            switch ((eCalculationCode)code)
            {
                case eCalculationCode.Count:
                    return cell;
                case eCalculationCode.ColumnPercent:
                    return Percent(cell, Count(answered, column.Interviews));
                case eCalculationCode.RowPercent:
                    return Percent(cell, Count(interviews));
                case eCalculationCode.TotalPercent:
                    return Percent(cell, Count(answered));
                case eCalculationCode.Script:
                    if (string.IsNullOrEmpty(calculation.Script))
                    {
                        return null;
                    }
                    double selected = Count(interviews, column.Interviews, _data.Select(calculation.Script));
                    return string.IsNullOrEmpty(calculation.BaseScript) ? selected
                        : Percent(selected, Count(interviews, column.Interviews, _data.Select(calculation.BaseScript)));
            }
            return null;
        }

        /// <summary>
        /// A total calculation on the answers of a column's interviews to the question.
        /// </summary>
        private double? Statistic(eCalculationCode code, IQuestion question, HashSet<int> answered, HashSet<int> column)
        {
            if (question == null)
            {
                return null;
            }
            if (code == eCalculationCode.TotalCount || code == eCalculationCode.TotalColumnPercent)
            {
                return code == eCalculationCode.TotalCount ? Count(answered, column) : Percent(Count(answered, column), Count(column));
            }
            List<Tuple<double, double>> values = new List<Tuple<double, double>>();
            foreach (KeyValuePair<int, List<InterviewData.Answer>> answers in _data.Of(question.Id).Where(a => In(a.Key, column, _edge)))
            {
                double weight = _data.Weights[answers.Key];
                values.AddRange(answers.Value.Select(a => InterviewData.Value(question, a)).Where(v => v.HasValue).Select(v => Tuple.Create(weight, v.Value)));
            }
            if (values.Count == 0)
            {
                return null;
            }
            double weights = values.Sum(v => v.Item1);
            double mean = weights == 0 ? 0 : values.Sum(v => v.Item1 * v.Item2) / weights;
            switch (code)
            {
                case eCalculationCode.Mean:
                    return weights == 0 ? (double?)null : mean;
                case eCalculationCode.StandardDeviation:
                    return weights == 0 ? (double?)null : Math.Sqrt(values.Sum(v => v.Item1 * (v.Item2 - mean) * (v.Item2 - mean)) / weights);
                case eCalculationCode.Minimum:
                    return values.Min(v => v.Item2);
                case eCalculationCode.Maximum:
                    return values.Max(v => v.Item2);
                default:
                    return values.Sum(v => v.Item1 * v.Item2);
            }
        }

        /// <summary>
        /// The weighted count of the interviews in every given set (null: all) and the edge's.
        /// </summary>
        private double Count(params HashSet<int>[] sets)
        {
            HashSet<int>[] all = sets.Concat(new[] { _edge }).Where(s => s != null).ToArray();
            IEnumerable<int> interviews = all.Length == 0 ? (IEnumerable<int>)_data.Weights.Keys : all.OrderBy(s => s.Count).First();
            return _data.Count(interviews.Where(id => In(id, all)));
        }

        private static bool In(int id, params HashSet<int>[] sets)
        {
            return sets.All(s => s == null || s.Contains(id));
        }

        private static double? Percent(double count, double total)
        {
            return total == 0 ? (double?)null : count / total * 100;
        }

        /// <summary>
        /// A row: its question, caption and calculation, whether it is a total row, and a value
        /// per column.
        /// </summary>
        public class Row
        {
            public Row(IQuestion question, string caption, Calculation calculation, bool isTotal, double?[] values)
            {
                Question = question;
                Caption = caption;
                Calculation = calculation;
                IsTotal = isTotal;
                Values = values;
            }

            public IQuestion Question { get; private set; }
            public string Caption { get; private set; }
            public Calculation Calculation { get; private set; }
            public bool IsTotal { get; private set; }
            public double?[] Values { get; private set; }
        }
    }
}
