// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey
{
    public static class SurveyFactory
    {
        public static ISurvey GetSurvey(IContext context, int surveyId)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, SurveyData.Surveys, surveyId);
            return row == null ? null : new SurveyData(row);
        }

        /// <summary>
        /// The survey of this name that is not deleted, or null.
        /// </summary>
        public static ISurvey GetSurveyByName(IContext context, string name)
        {
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, SurveyData.Surveys, "[Name]=@name AND [IsDeleted]=0",
                new Dictionary<string, object> { { "@name", name } }).FirstOrDefault();
            return row == null ? null : new SurveyData(row);
        }

        public static ISurveyCollection GetCollection(IContext context, bool onlyAllowed)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static ISurveyLanguageCollection GetLanguages(IContext context)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static ISurveyState GetSurveyState(IContext context)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }
    }
}
