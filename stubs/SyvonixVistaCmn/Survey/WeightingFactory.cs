// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey
{
    public static class WeightingFactory
    {
        /// <summary>
        /// The weighting with this id, whatever its survey, or null.
        /// </summary>
        public static IWeighting GetWeighting(IContext context, int id)
        {
            return SurveyItemCollection.Get(context, Table.Weightings.TableName, id);
        }

        /// <summary>
        /// "No weighting": id 0, of the context's survey.
        /// </summary>
        public static IWeighting GetNoWeighting(IContext context)
        {
            DbObjectComposite row = new DbObjectComposite(context, Table.Weightings);
            row["SurveyId"] = context.Survey == null ? 0 : context.Survey.Id;
            return new SurveyItem(row);
        }

        public static IWeightingCollection GetCollection(IContext context)
        {
            return SurveyItemCollection.OfSurvey(context, Table.Weightings.TableName);
        }
    }
}
