// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class WaveFactory
    {
        /// <summary>
        /// The waves of the context's survey, all selected.
        /// </summary>
        public static IWaveCollection GetCollection(IContext context)
        {
            return SurveyItemCollection.OfSurvey(context, "Waves");
        }
    }
}
