// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// The rows of one of the survey's plain tables, in their order.
    /// </summary>
    public class SurveyItemCollection : List<SurveyItem>, IWaveCollection, IUniverseCollection, IWeightingCollection, ILoopLevelCollection, ISurveyLanguageCollection, ISurveyCollection
    {
        /// <summary>
        /// The rows of the table that match the condition.
        /// </summary>
        public static SurveyItemCollection Load(IContext context, string table, string where, Dictionary<string, object> parameters)
        {
            SurveyItemCollection items = new SurveyItemCollection();
            items.AddRange(DbObjectComposite.LoadWhere(context, new TableSchemaEntity(table, table.ToLowerInvariant()), where, parameters).ConvertAll(row => new SurveyItem(row)));
            return items;
        }

        /// <summary>
        /// The rows of the table that belong to the context's survey and are not deleted.
        /// </summary>
        public static SurveyItemCollection OfSurvey(IContext context, string table)
        {
            return Load(context, table, "[SurveyId]=@survey AND [IsDeleted]=0 ORDER BY [Id]",
                new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } });
        }

        /// <summary>
        /// The row of the table with this id, or null.
        /// </summary>
        public static SurveyItem Get(IContext context, string table, int id)
        {
            SurveyItemCollection items = Load(context, table, "[Id]=@id", new Dictionary<string, object> { { "@id", id } });
            return items.Count == 0 ? null : items[0];
        }

        public bool Contains(int waveId)
        {
            return Exists(item => item.Id == waveId);
        }

        public ISurveyLanguage GetById(int id)
        {
            return Find(item => item.Id == id);
        }

        public ISurveyLanguage GetByAbbreviation(string abbreviation)
        {
            return Find(item => string.Equals(item.GetString("Abbreviation"), abbreviation, StringComparison.OrdinalIgnoreCase));
        }

        public string ToJSON()
        {
            return JSON.JsonEncode(ConvertAll(item => item.ToDictionary()));
        }

        IEnumerator<IWave> IEnumerable<IWave>.GetEnumerator()
        {
            return ConvertAll<IWave>(item => item).GetEnumerator();
        }

        IEnumerator<IUniverse> IEnumerable<IUniverse>.GetEnumerator()
        {
            return ConvertAll<IUniverse>(item => item).GetEnumerator();
        }

        IEnumerator<ILoopLevel> IEnumerable<ILoopLevel>.GetEnumerator()
        {
            return ConvertAll<ILoopLevel>(item => item).GetEnumerator();
        }
    }
}
