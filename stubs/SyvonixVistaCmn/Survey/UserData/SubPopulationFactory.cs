// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class SubPopulationFactory
    {
        public static ISubPopulationCollection GetCollection()
        {
            return new SubPopulationCollection();
        }

        /// <summary>
        /// The sub-populations of the context's survey the user sees: saved ones (its own and
        /// those shared with it) and the temporary ones of its session.
        /// </summary>
        public static ISubPopulationCollection GetCollection(IContext context)
        {
            SubPopulationCollection collection = new SubPopulationCollection();
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id }, { "@session", context.SessionId } };
            foreach (DbObjectComposite row in DbEntity.LoadVisible(context, Table.SubPopulations, "[SurveyId]=@survey", parameters)
                .Concat(DbEntity.LoadVisible(context, SubPopulation.Temporary, "[SurveyId]=@survey AND [SessionId]=@session", parameters)))
            {
                collection.Add(new SubPopulation(row));
            }
            return collection;
        }

        /// <summary>
        /// A new sub-population (id 0), or the one of this id (deleted or not; -10000 and below:
        /// a temporary one), or null.
        /// </summary>
        public static ISubPopulation GetSubPopulation(IContext context, int id = 0)
        {
            bool temporary = id <= (int)eParameterID.SubPopulation_Max;
            DbObjectComposite row = id == 0 ? new DbObjectComposite(context, Table.SubPopulations)
                : temporary ? DbObjectComposite.Load(context, SubPopulation.Temporary, (int)eParameterID.SubPopulation_Max - id) : DbObjectComposite.Load(context, Table.SubPopulations, id);
            return row == null ? null : new SubPopulation(row);
        }

        /// <summary>
        /// The sub-population of all the interviews (id -1, empty script), never stored.
        /// </summary>
        public static ISubPopulation GetAllInterviews(IContext context)
        {
            DbObjectComposite row = new DbObjectComposite(context, Table.SubPopulations);
            row[Table.SubPopulations.Id] = (int)eSpecialSubPophId.AllInterviews;
            row[Table.SubPopulations.Name] = "All interviews";
            row["SurveyId"] = context.Survey == null ? 0 : context.Survey.Id;
            return new SubPopulation(row);
        }
    }
}
