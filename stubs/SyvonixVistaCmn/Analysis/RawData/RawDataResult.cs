// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.RawData
{
    /// <summary>
    /// The selected interviews (in id order) with their answers to the definition's questions:
    /// a closed question's responses (captions, or entry codes when the settings display values)
    /// joined by the settings' separator, a number (or the text replacing a missing one), a text.
    /// Its JSON gives one page of them, as a list or (HTML format) as an HTML table.
    /// </summary>
    public class RawDataResult : IRawDataResult
    {
        private readonly RawDataDefinition _definition;
        private readonly IRawDataSettings _settings;
        private readonly InterviewData _data;
        private readonly List<IQuestion> _questions;
        private readonly IMergeOptionsRawData _options;

        public RawDataResult(RawDataDefinition definition, IRawDataSettings settings, InterviewData data)
        {
            _definition = definition;
            _settings = settings;
            _data = data;
            _questions = definition.Questions.ToList();
            _options = definition.Settings.MergeOptions.RawData;
        }

        public string Title
        {
            get { return _definition.Title.Length > 0 ? _definition.Title : string.Join(", ", _questions.Select(q => q.Shortcut)); }
        }

        public string ToJSON()
        {
            List<int> interviews = _data.Weights.Keys.OrderBy(id => id).ToList();
            int size = _settings.PageSize > 0 ? _settings.PageSize : System.Math.Max(1, interviews.Count);
            List<int> page = interviews.Skip(_settings.PageIndex * size).Take(size).ToList();
            OrderedDictionary json = new OrderedDictionary
            {
                { "title", Title },
                { "pageIndex", _settings.PageIndex },
                { "maxPerPage", size },
                { "pageCount", (interviews.Count + size - 1) / size },
                { "interviewCount", interviews.Count },
                { "questions", _questions.Select(q => new OrderedDictionary { { "shortcut", q.Shortcut }, { "caption", q.Caption } }).ToList() }
            };
            if (_settings.OutputFornat == eInterviewsFormat.Html)
            {
                json["html"] = Html(page);
            }
            else
            {
                json["interviews"] = page.Select(id => new OrderedDictionary { { "id", id }, { "values", _questions.Select(q => Text(q, id)).ToList() } }).ToList();
            }
            return JSON.JsonEncode(json);
        }

        /// <summary>
        /// Every selected interview, a numeric answer as a number.
        /// </summary>
        public IExportDataTable ResultToDataTable(ExportSettings settings)
        {
            ExportDataTable sheet = new ExportDataTable(Title, new[] { "Interview" }.Concat(_questions.Select(q => q.Shortcut)));
            foreach (int id in _data.Weights.Keys.OrderBy(id => id))
            {
                sheet.Rows.Add(new object[] { id }.Concat(_questions.Select(q => q.Type == eQuestionType.Numeric && Answers(q, id).Count > 0 ? Answers(q, id)[0].Number : (object)Text(q, id))).ToArray());
            }
            return sheet;
        }

        private string Html(List<int> interviews)
        {
            StringBuilder html = new StringBuilder("<table class=\"" + WebUtility.HtmlEncode(_definition.TabStyle == null ? string.Empty : _definition.TabStyle.RootClassName) + "\"><caption>" + WebUtility.HtmlEncode(Title) + "</caption><thead><tr><th>Interview</th>");
            html.Append(string.Concat(_questions.Select(q => "<th>" + WebUtility.HtmlEncode(q.Shortcut) + "</th>"))).Append("</tr></thead><tbody>");
            foreach (int id in interviews)
            {
                html.Append("<tr><td>" + id + "</td>" + string.Concat(_questions.Select(q => "<td>" + WebUtility.HtmlEncode(Text(q, id)) + "</td>")) + "</tr>");
            }
            return html.Append("</tbody></table>").ToString();
        }

        private List<InterviewData.Answer> Answers(IQuestion question, int interview)
        {
            List<InterviewData.Answer> answers;
            return _data.Of(question.Id).TryGetValue(interview, out answers) ? answers : new List<InterviewData.Answer>();
        }

        private string Text(IQuestion question, int interview)
        {
            List<InterviewData.Answer> answers = Answers(question, interview);
            if (question.IsClosed())
            {
                return string.Join(_options.ResponsesSeparator, answers.Select(a => _options.DisplayValue == eRawDataDisplayValue.Value ? a.EntryCode : a.Caption));
            }
            if (question.Type == eQuestionType.Numeric)
            {
                return answers.Count == 0 || !answers[0].Number.HasValue ? _options.ReplaceNumericNABy : answers[0].Number.Value.ToString(CultureInfo.InvariantCulture);
            }
            return answers.Count == 0 ? string.Empty : answers[0].Text;
        }
    }
}
