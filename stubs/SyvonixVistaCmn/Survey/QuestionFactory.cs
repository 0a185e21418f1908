// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    public static class QuestionFactory
    {
        /// <summary>
        /// The question of the context's survey with this shortcut, else with this key, or null.
        /// The survey's calculated questions (not deleted) are among them, after the others.
        /// </summary>
        public static IQuestion GetQuestionByShortcutOrKey(IContext context, string shortcutOrKey)
        {
            int key = MathUsefull.IsNumber(shortcutOrKey) ? Converter.ToInt(shortcutOrKey) : 0;
            return GetQuestionByShortcut(context, shortcutOrKey) ?? QuestionCollection.Load(context, "[Id]=@key",
                new Dictionary<string, object> { { "@key", key } }).FirstOrDefault() ?? GetCalculatedQuestions(context, "[Id]=@value", -key).FirstOrDefault();
        }

        public static IQuestion GetQuestionByShortcut(IContext context, string shortcut)
        {
            return QuestionCollection.Load(context, "[Shortcut]=@shortcut", new Dictionary<string, object> { { "@shortcut", shortcut } }).FirstOrDefault()
                ?? GetCalculatedQuestions(context, "[Name]=@value", shortcut).FirstOrDefault();
        }

        /// <summary>
        /// The context survey's calculated questions that are not deleted (and meet the condition
        /// on @value, if one is given), as questions.
        /// </summary>
        public static IEnumerable<Question> GetCalculatedQuestions(IContext context, string where = null, object value = null)
        {
            return DbObjectComposite.LoadWhere(context, Table.CalculatedQuestions, "[SurveyId]=@survey AND [IsDeleted]=0" + (where == null ? string.Empty : " AND " + where),
                new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id }, { "@value", value } }).Select(row => new Question(new CalculatedQuestion(row)));
        }

        /// <summary>
        /// A new, empty list of questions.
        /// </summary>
        public static IQuestionCollection GetCollection(IContext context)
        {
            return new QuestionCollection();
        }

        /// <summary>
        /// The questions of the context's survey whose shortcut or caption contains the text.
        /// </summary>
        public static IQuestionCollection Search(IContext context, string text)
        {
            string pattern = "%" + text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
            return QuestionCollection.Load(context, "([Shortcut] LIKE @text OR [Caption] LIKE @text)", new Dictionary<string, object> { { "@text", pattern } });
        }

        /// <summary>
        /// A new response (for a group, total or calculated response).
        /// </summary>
        public static IResponse GetResponse(IContext context)
        {
            return new Response();
        }
    }
}
