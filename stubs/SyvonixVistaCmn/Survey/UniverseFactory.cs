// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class UniverseFactory
    {
        /// <summary>
        /// The universe of the context's survey with this id, or null (also when it is deleted).
        /// </summary>
        public static IUniverse GetUniverse(IContext context, int id)
        {
            SurveyItem universe = SurveyItemCollection.Get(context, "Universes", id);
            return universe == null || universe.IsDeleted || context.Survey == null || universe.SurveyId != context.Survey.Id ? null : universe;
        }

        public static IUniverseCollection GetCollection(IContext context)
        {
            return SurveyItemCollection.OfSurvey(context, "Universes");
        }
    }
}
