// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class SurveyFactory
    {
        public static ISurvey GetSurvey(IContext context, int surveyId)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static ISurvey GetSurveyByName(IContext context, string name)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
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
