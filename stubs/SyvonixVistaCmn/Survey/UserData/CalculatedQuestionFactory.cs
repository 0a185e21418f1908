// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class CalculatedQuestionFactory
    {
        /// <summary>
        /// The calculated questions of the context's survey the user sees: its own and those
        /// shared with it.
        /// </summary>
        public static ICalculatedQuestionCollection GetCollection(IContext context)
        {
            return new QuestionEntityCollection<CalculatedQuestion>(DbEntity.LoadVisible(context, Table.CalculatedQuestions, "[SurveyId]=@survey",
                new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } }).Select(row => new CalculatedQuestion(row)), (question, settings) => question.ToJSON(settings));
        }

        /// <summary>
        /// A new calculated question (id 0), or the one of this id (deleted or not), or null.
        /// </summary>
        public static ICalculatedQuestion GetCalculatedQuestion(IContext context, int id = 0)
        {
            DbObjectComposite row = id == 0 ? new DbObjectComposite(context, Table.CalculatedQuestions) : DbObjectComposite.Load(context, Table.CalculatedQuestions, id);
            return row == null ? null : new CalculatedQuestion(row);
        }

        public static IResponseOfCalculatedQuestion GetResponse(IContext context, string name, string script)
        {
            return new ResponseOfCalculatedQuestion(name, script);
        }
    }
}
