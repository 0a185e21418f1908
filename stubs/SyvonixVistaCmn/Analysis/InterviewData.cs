// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis
{
    /// <summary>
    /// The interviews an analysis runs on and their answers to its questions: the survey's
    /// interviews of the selected waves that the universe and every sub-population select, each
    /// with its weight (the weighting question's value, 1 when unweighted or unanswered). A
    /// calculated question's answers are its responses whose script selects the interview.
    /// Failures throw an InvalidOperationException whose message is an error.* key.
    /// </summary>
    public class InterviewData
    {
        private readonly Dictionary<int, Dictionary<int, List<Answer>>> _answers;
        private readonly Dictionary<string, HashSet<int>> _scripts = new Dictionary<string, HashSet<int>>();

        public InterviewData(IContext context, AnalysisDefinition definition, IEnumerable<IQuestion> questions)
        {
            Context = context;
            Weights = new Dictionary<int, double>();
            HashSet<int> waves = definition.Waves == null ? null : new HashSet<int>(definition.Waves.Where(w => w.IsSelected).Select(w => w.Id));
            Read("SELECT [Id], [WaveId] FROM [Interviews] WHERE [SurveyId]=@survey ORDER BY [Id]", new Dictionary<string, object>(), reader =>
            {
                if (waves == null || waves.Contains(reader.GetInt32(1)))
                {
                    Weights[reader.GetInt32(0)] = 1;
                }
            });
            ItemProperties properties = (ItemProperties)definition.Properties;
            if (properties.UniverseId != 0)
            {
                SurveyItem universe = UniverseFactory.GetUniverse(context, properties.UniverseId) as SurveyItem;
                Keep(Select(universe == null ? null : universe.GetString("Script"), "error.cannotFoundSpecifyUniverse"));
            }
            foreach (int id in properties.SubPopulationIds.Concat(new[] { properties.SubPopulationId }).Where(id => id != 0 && id != (int)eSpecialSubPophId.AllInterviews).Distinct())
            {
                ISubPopulation subPopulation = SubPopulationFactory.GetSubPopulation(context, id);
                Keep(Select(subPopulation == null || subPopulation.IsDeleted ? null : subPopulation.Script, "error.cannotFoundSpecifySubPopulation"));
            }
            foreach (string script in properties.Scripts)
            {
                Keep(Select(script, "error.cannotFoundSpecifySubPopulation"));
            }
            List<int> questionIds = questions.Select(q => q.Id).Distinct().ToList();
            SurveyItem weighting = properties.WeightingId > 0 ? WeightingFactory.GetWeighting(context, properties.WeightingId) as SurveyItem : null;
            int weightId = weighting == null ? 0 : Converter.ToInt(weighting.GetString("QuestionId"));
            _answers = Load(questionIds.Concat(new[] { weightId }).Where(id => id > 0).Distinct().ToList());
            foreach (Question question in questions.OfType<Question>().Where(q => q.CalculatedQuestion != null))
            {
                _answers[question.Id] = question.CalculatedResponses.SelectMany(r => Select(r.Script).Where(Weights.ContainsKey).Select(id => Tuple.Create(id, new Answer { EntryCode = r.EntryCode, Caption = r.Caption })))
                    .GroupBy(a => a.Item1, a => a.Item2).ToDictionary(g => g.Key, g => g.ToList());
            }
            if (weightId > 0)
            {
                foreach (KeyValuePair<int, List<Answer>> weight in Of(weightId).Where(w => w.Value[0].Number.HasValue))
                {
                    Weights[weight.Key] = weight.Value[0].Number.Value;
                }
            }
        }

        public IContext Context { get; private set; }

        /// <summary>
        /// The selected interviews (by id, in id order) and their weights.
        /// </summary>
        public Dictionary<int, double> Weights { get; private set; }

        /// <summary>
        /// The answers of the selected interviews to the question, by interview.
        /// </summary>
        public Dictionary<int, List<Answer>> Of(int questionId)
        {
            Dictionary<int, List<Answer>> answers;
            return _answers.TryGetValue(questionId, out answers) ? answers : new Dictionary<int, List<Answer>>();
        }

        /// <summary>
        /// The weighted count of the selected interviews among these.
        /// </summary>
        public double Count(IEnumerable<int> interviews)
        {
            double weight, sum = 0;
            foreach (int id in interviews)
            {
                sum += Weights.TryGetValue(id, out weight) ? weight : 0;
            }
            return sum;
        }

        /// <summary>
        /// The interviews that the script selects (computed once per script).
        /// </summary>
        public HashSet<int> Select(string script)
        {
            HashSet<int> interviews;
            if (!_scripts.TryGetValue(script, out interviews))
            {
                _scripts[script] = interviews = ScriptEvaluator.SelectInterviews(Context, script);
            }
            return interviews;
        }

        /// <summary>
        /// The rows or columns a question gives: its selected responses (a group counts the
        /// interviews of its responses, or of all when it groups all; a calculated one those its
        /// script selects; a group's responses follow it when selected), or for a question with
        /// no responses one holding the interviews that answered it.
        /// </summary>
        public List<Category> Categories(IQuestion question)
        {
            Dictionary<int, List<Answer>> answers = Of(question.Id);
            List<Category> categories = new List<Category>();
            if (!question.IsClosed())
            {
                categories.Add(new Category(question, question.ShortCaption, new HashSet<int>(answers.Keys), false));
                return categories;
            }
            AddCategories(question, question.Responses, answers, categories);
            return categories;
        }

        /// <summary>
        /// The value of an answer for a mean or a sum: a numeric answer's value, else the
        /// response's factor, else its entry code when numeric.
        /// </summary>
        public static double? Value(IQuestion question, Answer answer)
        {
            if (answer.Number.HasValue || answer.EntryCode == null)
            {
                return answer.Number;
            }
            IResponse response = question.Responses.GetFromUniqueIdentifier(answer.EntryCode);
            string value = response != null && MathUsefull.IsNumber(response.Value) ? response.Value : answer.EntryCode;
            return MathUsefull.IsNumber(value) ? double.Parse(value, CultureInfo.InvariantCulture) : (double?)null;
        }

        private void AddCategories(IQuestion question, IEnumerable<IResponse> responses, Dictionary<int, List<Answer>> answers, List<Category> categories)
        {
            foreach (IResponse response in responses)
            {
                if (response.IsSelected)
                {
                    categories.Add(new Category(question, response.Caption, Interviews(response, answers), response.IsGroupAllResponses));
                }
                AddCategories(question, response.Responses, answers, categories);
            }
        }

        private HashSet<int> Interviews(IResponse response, Dictionary<int, List<Answer>> answers)
        {
            if (response.Type == eResponseType.Calculated)
            {
                return Select(response.Script);
            }
            if (response.Type == eResponseType.Standard)
            {
                return new HashSet<int>(answers.Where(a => a.Value.Any(v => v.EntryCode == response.EntryCode)).Select(a => a.Key));
            }
            return response.IsGroupAllResponses ? new HashSet<int>(answers.Keys)
                : new HashSet<int>(response.Responses.SelectMany(r => Interviews(r, answers)));
        }

        private HashSet<int> Select(string script, string error)
        {
            if (script == null)
            {
                throw new InvalidOperationException(error);
            }
            return Select(script);
        }

        private void Keep(HashSet<int> interviews)
        {
            foreach (int id in Weights.Keys.Where(id => !interviews.Contains(id)).ToList())
            {
                Weights.Remove(id);
            }
        }

        /// <summary>
        /// The answers of the selected interviews to the questions, with the entry code and
        /// caption of the responses given.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<Answer>>> Load(List<int> questionIds)
        {
            Dictionary<int, Dictionary<int, List<Answer>>> answers = new Dictionary<int, Dictionary<int, List<Answer>>>();
            if (questionIds.Count == 0)
            {
                return answers;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < questionIds.Count; i++)
            {
                parameters["@q" + i] = questionIds[i];
            }
            Read("SELECT a.[InterviewId], a.[QuestionId], r.[EntryCode], r.[Caption], a.[NumericValue], a.[TextValue] FROM [Answers] a" +
                " INNER JOIN [Interviews] i ON i.[Id]=a.[InterviewId] LEFT JOIN [Responses] r ON r.[Id]=a.[ResponseId]" +
                " WHERE i.[SurveyId]=@survey AND a.[QuestionId] IN (" + string.Join(", ", parameters.Keys) + ") ORDER BY a.[Id]", parameters, reader =>
            {
                int interview = reader.GetInt32(0);
                if (!Weights.ContainsKey(interview))
                {
                    return;
                }
                Dictionary<int, List<Answer>> ofQuestion;
                if (!answers.TryGetValue(reader.GetInt32(1), out ofQuestion))
                {
                    answers[reader.GetInt32(1)] = ofQuestion = new Dictionary<int, List<Answer>>();
                }
                List<Answer> given;
                if (!ofQuestion.TryGetValue(interview, out given))
                {
                    ofQuestion[interview] = given = new List<Answer>();
                }
                given.Add(new Answer
                {
                    EntryCode = reader.IsDBNull(2) ? null : reader.GetString(2),
                    Caption = reader.IsDBNull(3) ? null : reader.GetString(3),
                    Number = reader.IsDBNull(4) ? (double?)null : reader.GetDouble(4),
                    Text = reader.IsDBNull(5) ? null : reader.GetString(5)
                });
            });
            return answers;
        }

        private void Read(string sql, Dictionary<string, object> parameters, Action<IDataReader> row)
        {
            parameters["@survey"] = Context.Survey.Id;
            Query query = QueryFactory.GetQuery();
            IDataReader reader = query.GetReader(sql, parameters);
            if (reader == null)
            {
                throw new InvalidOperationException("error.unhandleError", query.LastException);
            }
            using (reader)
            {
                while (reader.Read())
                {
                    row(reader);
                }
            }
        }

        /// <summary>
        /// An answer: the response given (entry code and caption), a number or a text.
        /// </summary>
        public class Answer
        {
            public string EntryCode { get; set; }
            public string Caption { get; set; }
            public double? Number { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// A row, column or edge of a cross-tab: a caption and its interviews.
        /// </summary>
        public class Category
        {
            public Category(IQuestion question, string caption, HashSet<int> interviews, bool isTotal)
            {
                Question = question;
                Caption = caption;
                Interviews = interviews;
                IsTotal = isTotal;
            }

            public IQuestion Question { get; private set; }
            public string Caption { get; private set; }
            public HashSet<int> Interviews { get; private set; }
            public bool IsTotal { get; private set; }
        }
    }
}
