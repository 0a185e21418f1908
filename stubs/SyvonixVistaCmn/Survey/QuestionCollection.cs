// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A list of questions. Its JSON leaves out hidden questions unless the settings show them.
    /// </summary>
    public class QuestionCollection : List<IQuestion>, IQuestionCollection
    {
        /// <summary>
        /// The questions of the context's survey that match the condition, in questionnaire order.
        /// </summary>
        public static QuestionCollection Load(IContext context, string where, Dictionary<string, object> parameters)
        {
            QuestionCollection questions = new QuestionCollection();
            if (context.Survey == null)
            {
                return questions;
            }
            parameters["@survey"] = context.Survey.Id;
            foreach (DbObjectComposite row in DbObjectComposite.LoadWhere(context, Question.Table, "[SurveyId]=@survey AND " + where + " ORDER BY [ParentId], [Position], [Id]", parameters))
            {
                questions.Add(new Question(row));
            }
            return questions;
        }

        /// <summary>
        /// The questions under a chapter (0: the top of the questionnaire).
        /// </summary>
        public static QuestionCollection Children(IContext context, int parentId)
        {
            return Load(context, "[ParentId]=@parent", new Dictionary<string, object> { { "@parent", parentId } });
        }

        public List<object> ToList(JSONQuestionSettings settings)
        {
            return this.Where(q => settings.ShowHidden || !(q is Question && ((Question)q).IsHidden))
                .Select(q => q is Question ? ((Question)q).ToDictionary(settings) : JSON.JsonDecode(q.ToJSON(settings))).ToList();
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            return JSON.JsonEncode(ToList(settings));
        }

        public string ToXml()
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
