// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class ProfileQuestionsFactory
    {
        /// <summary>
        /// The profiles of the context's survey the user sees: its own and those shared with it.
        /// </summary>
        public static IProfileQuestionsCollection GetCollection(IContext context)
        {
            return new QuestionEntityCollection<ProfileQuestions>(DbEntity.LoadVisible(context, Table.ProfileQuestions, "[SurveyId]=@survey",
                new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } }).Select(row => new ProfileQuestions(row)), (profile, settings) => profile.ToJSON(settings));
        }

        /// <summary>
        /// A new profile (id 0), or the one of this id (deleted or not), or null.
        /// </summary>
        public static IProfileQuestions GetProfile(IContext context, int id = 0)
        {
            DbObjectComposite row = id == 0 ? new DbObjectComposite(context, Table.ProfileQuestions) : DbObjectComposite.Load(context, Table.ProfileQuestions, id);
            return row == null ? null : new ProfileQuestions(row);
        }
    }
}
