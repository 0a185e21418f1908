// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class SurveyStructure
    {
        public static string GetJSONQuestionnaire(IContext context, int parentId, JSONQuestionSettings settings)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }
    }
}
