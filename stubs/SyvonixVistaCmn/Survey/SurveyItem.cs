// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Specialized;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A row of one of the survey's plain tables (Surveys, Waves, Universes, Weightings,
    /// LoopLevels, SurveyLanguages) or a computed survey state. Its JSON holds the row's columns
    /// under lower-camel-case names, without SurveyId and IsDeleted.
    /// </summary>
    public class SurveyItem : IWave, IUniverse, IWeighting, ILoopLevel, ISurveyLanguage, ISurveyState, IJSONTransformable
    {
        private readonly DbObjectComposite _row;

        public SurveyItem(DbObjectComposite row)
        {
            _row = row;
            IsSelected = true;
        }

        public int Id { get { return _row.Id; } }
        public int SurveyId { get { return _row.GetInt("SurveyId"); } }
        public bool IsDeleted { get { return _row.GetBool("IsDeleted"); } }
        public string Name { get { return _row.GetString("Name"); } }
        public string Caption { get { return _row.GetString("Caption"); } }
        public bool Visible { get { return _row.GetBool("Visible"); } }
        public bool IsSelected { get; set; }

        public string GetString(string column)
        {
            return _row.GetString(column);
        }

        public IDictionary ToDictionary()
        {
            IDictionary json = new OrderedDictionary();
            foreach (string column in _row.Columns)
            {
                if (column != "SurveyId" && column != "IsDeleted")
                {
                    json[char.ToLowerInvariant(column[0]) + column.Substring(1)] = _row[column];
                }
            }
            return json;
        }

        public string ToJSON()
        {
            return JSON.JsonEncode(ToDictionary());
        }
    }
}
