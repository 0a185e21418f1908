// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// The columns of the activity rows: the fields added, in order and once each (unknown names
    /// are ignored), or a default set when none was added.
    /// </summary>
    public class ActivityRawDataDefinition : IActivityRawDataDefinition
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { "UserName", "u.[Name]" }, { "SurveyName", "s.[Name]" }, { "WebServerName", "w.[Name]" }, { "AVSServerName", "v.[Name]" }
        };

        private static readonly HashSet<string> Columns = new HashSet<string>(
            typeof(Table.ReportActivity).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null)).Concat(Names.Keys));

        private static readonly string[] Defaults =
        {
            Table.ReportActivity.Id, Table.ReportActivity.ServerTimeCreation, "UserName", "SurveyName",
            Table.ReportActivity.Action, Table.ReportActivity.ErrorCode, Table.ReportActivity.ElapsedTimeMs
        };

        private readonly List<string> _fields = new List<string>();

        public void AddField(string field)
        {
            if (Columns.Contains(field) && !_fields.Contains(field))
            {
                _fields.Add(field);
            }
        }

        /// <summary>
        /// The SELECT list over the Activity (a), Users (u), Surveys (s) and Servers (w, v) rows.
        /// </summary>
        public string SelectList
        {
            get
            {
                IEnumerable<string> fields = _fields.Count == 0 ? Defaults : (IEnumerable<string>)_fields;
                return string.Join(", ", fields.Select(f => (Names.ContainsKey(f) ? Names[f] : "a.[" + f + "]") + " AS [" + f + "]"));
            }
        }
    }
}
