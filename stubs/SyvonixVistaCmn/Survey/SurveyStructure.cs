// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class SurveyStructure
    {
        /// <summary>
        /// The questions under a chapter (-1 or 0: the whole questionnaire), as a JSON array;
        /// with ShowStructure each chapter holds its children.
        /// </summary>
        public static string GetJSONQuestionnaire(IContext context, int parentId, JSONQuestionSettings settings)
        {
            return QuestionCollection.Children(context, parentId < 0 ? 0 : parentId).ToJSON(settings);
        }
    }
}
