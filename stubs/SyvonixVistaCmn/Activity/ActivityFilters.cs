// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// The values found in the activity log that it can be filtered on: actions, sources, users
    /// (guid and name) and surveys (id and name), each sorted.
    /// </summary>
    public class ActivityFilters : IActivityFilters
    {
        private readonly IContext _context;

        public ActivityFilters(IContext context)
        {
            _context = context;
        }

        public string ToJSON()
        {
            ActivityReport report = new ActivityReport(_context, string.Empty,
                "DISTINCT a.[Action], a.[Source], a.[UserId], u.[Name], a.[SurveyId], s.[Name]", string.Empty);
            List<object[]> rows = report.Execute() ? report.Result.ResultToDataTable().Rows.ToList() : new List<object[]>();
            JSONBuilder json = new JSONBuilder();
            json.OpenObject();
            json.Append("actions", (object)rows.Select(r => r[0]).Distinct().OrderBy(a => a).ToList());
            json.Append("sources", (object)rows.Select(r => r[1]).Distinct().OrderBy(a => a).ToList());
            json.Append("users", (object)Named(rows, 2, "guid"));
            json.Append("surveys", (object)Named(rows.Where(r => (int)r[4] != 0), 4, "id"));
            json.CloseObject();
            return json.ToString();
        }

        /// <summary>
        /// The distinct key and name pairs of two columns, sorted by name.
        /// </summary>
        private static List<Dictionary<string, object>> Named(IEnumerable<object[]> rows, int column, string key)
        {
            return rows.GroupBy(r => r[column]).Select(g => g.First()).OrderBy(r => (string)r[column + 1])
                .Select(r => new Dictionary<string, object> { { key, r[column] }, { "name", r[column + 1] } }).ToList();
        }
    }
}
