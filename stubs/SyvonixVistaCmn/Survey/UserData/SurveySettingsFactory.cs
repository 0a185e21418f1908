// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class SurveySettingsFactory
    {
        /// <summary>
        /// The settings of the context's user for the context's survey; new (unsaved) settings
        /// when the user has none yet.
        /// </summary>
        public static ISurveySettings GetSurveySettings(IContext context, eSurveySettingsLoadMode loadMode)
        {
            int userId = context.User == null ? 0 : context.User.Id;
            int surveyId = context.Survey == null ? 0 : context.Survey.Id;
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, SurveySettings.Table, "[UserId]=@user AND [SurveyId]=@survey",
                new Dictionary<string, object> { { "@user", userId }, { "@survey", surveyId } }).FirstOrDefault();
            if (row == null)
            {
                row = new DbObjectComposite(context, SurveySettings.Table);
                row["UserId"] = userId;
                row["SurveyId"] = surveyId;
            }
            return new SurveySettings(row);
        }
    }
}
