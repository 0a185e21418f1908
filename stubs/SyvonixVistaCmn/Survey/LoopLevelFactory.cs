// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class LoopLevelFactory
    {
        public static ILoopLevelCollection GetCollection(IContext context)
        {
            return SurveyItemCollection.OfSurvey(context, "LoopLevels");
        }
    }
}
