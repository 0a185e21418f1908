// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A question of a survey, over its row of the Questions table: a chapter (whose children
    /// are the questions with it as parent), a closed question with responses, a numeric or an
    /// open question. Its key is its id. Caption, properties, formatting and settings may be
    /// changed for a request; they are not saved. A calculated question is one too (see below).
    /// </summary>
    public class Question : IQuestion
    {
        public static readonly ITableSchemaEntityBelongsToSurvey Table = new TableSchemaEntity("Questions", "question");

        private readonly DbObjectComposite _row;
        private ResponseCollection _responses;

        public Question(DbObjectComposite row)
        {
            _row = row;
            Caption = row.GetString("Caption");
            Properties = new ItemProperties { LevelId = LevelId };
            Formatting = new Font();
            Settings = new QuestionSettings();
        }

        /// <summary>
        /// A calculated question as a question of its survey: its id (and key) the negated id of
        /// its definition, its name as shortcut; closed, single with one script, multiple with
        /// responses. Its responses are those of its definition, or for one script a response of
        /// its caption (entry code 1), each carrying its script.
        /// </summary>
        public Question(CalculatedQuestion calculated) : this(new DbObjectComposite(calculated.Context, Table)
        {
            ["Id"] = -calculated.Id, ["SurveyId"] = calculated.SurveyId, ["Shortcut"] = calculated.Name, ["Caption"] = calculated.LongCaption, ["LevelId"] = calculated.LevelId,
            ["Type"] = (int)(calculated.Type == eCalculatedQuestionType.Single ? eQuestionType.ClosedSingle : eQuestionType.ClosedMultiple)
        })
        {
            CalculatedQuestion = calculated;
            CalculatedResponses = new ResponseCollection();
            CalculatedResponses.AddRange(calculated.Type == eCalculatedQuestionType.Single ? new IResponse[] { new Response { EntryCode = "1", Caption = Caption, Script = calculated.Script } }
                : calculated.Responses.Select(r => r.Response));
        }

        public int Id { get { return _row.Id; } }
        public string Key { get { return Id.ToString(CultureInfo.InvariantCulture); } }
        public string Shortcut { get { return _row.GetString("Shortcut"); } }
        public string Caption { get; set; }
        public string ShortCaption { get { return Caption.Length <= 40 ? Caption : Caption.Substring(0, 40); } }
        public eQuestionType Type { get { return (eQuestionType)_row.GetInt("Type"); } }
        public int SurveyId { get { return _row.GetInt("SurveyId"); } }
        public int ParentId { get { return _row.GetInt("ParentId"); } }
        public int LevelId { get { return _row.GetInt("LevelId"); } }
        public bool IsHidden { get { return _row.GetBool("IsHidden"); } }
        public IItemProperties Properties { get; private set; }
        public IFont Formatting { get; private set; }
        public IQuestionSettings Settings { get; private set; }
        public ICalculatedQuestion CalculatedQuestion { get; private set; }

        /// <summary>
        /// A calculated question's responses as its definition gives them (null for the others).
        /// </summary>
        public ResponseCollection CalculatedResponses { get; private set; }

        public IResponseCollection Responses
        {
            get { return _responses ?? (_responses = CalculatedResponses == null ? ResponseCollection.Load(_row.Context, Id) : (ResponseCollection)CalculatedResponses.Clone()); }
        }

        public bool IsClosed()
        {
            return Type == eQuestionType.ClosedSingle || Type == eQuestionType.ClosedMultiple;
        }

        /// <summary>
        /// Counts, for each response, the interviews that gave it (for a calculated question, that
        /// its script selects).
        /// </summary>
        public void InitResponsesDistribution()
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            IDataReader reader = QueryFactory.GetQuery().GetReader("SELECT [ResponseId], COUNT(DISTINCT [InterviewId]) FROM [Answers] WHERE [QuestionId]=@question AND [ResponseId] IS NOT NULL GROUP BY [ResponseId]",
                new Dictionary<string, object> { { "@question", Id } });
            if (reader != null)
            {
                using (reader)
                {
                    while (reader.Read())
                    {
                        counts[reader.GetInt32(0)] = reader.GetInt32(1);
                    }
                }
            }
            foreach (Response response in Responses.OfType<Response>())
            {
                int count;
                response.Count = CalculatedQuestion != null ? ScriptEvaluator.SelectInterviews(_row.Context, response.Script).Count : counts.TryGetValue(response.Id, out count) ? count : 0;
            }
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            return JSON.JsonEncode(ToDictionary(settings));
        }

        public IDictionary ToDictionary(JSONQuestionSettings settings)
        {
            string type = Type.ToString();
            IDictionary json = new OrderedDictionary
            {
                { "id", Id },
                { "key", Key },
                { "shortcut", Shortcut },
                { "caption", Caption },
                { "type", char.ToLowerInvariant(type[0]) + type.Substring(1) }
            };
            if (IsHidden)
            {
                json["hidden"] = true;
            }
            if (settings.Verbose)
            {
                json["level"] = LevelId;
                if (IsClosed())
                {
                    json["responses"] = ((ResponseCollection)Responses).ToList(settings);
                }
            }
            if (settings.ShowProperties)
            {
                IDictionary properties = new OrderedDictionary
                {
                    { "sort", Settings.Sort },
                    { "sortOnRawData", Settings.RawDataSort },
                    { "statistic", Settings.AllowStatisticCalculation },
                    { "aggregation", Settings.Aggregation },
                    { "breakAfter", Settings.IsBreakAfter }
                };
                ((ItemProperties)Properties).AddTo(properties);
                ((Font)Formatting).AddTo(properties);
                json["properties"] = properties;
            }
            if (settings.ShowStructure && Type == eQuestionType.Chapter)
            {
                json["children"] = QuestionCollection.Children(_row.Context, Id).ToList(settings);
            }
            return json;
        }
    }
}
