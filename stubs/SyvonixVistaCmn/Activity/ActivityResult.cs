// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// The table an activity report read; as JSON {"title", "columns": [names], "rows": [[values]]}.
    /// </summary>
    public class ActivityResult : IActivityRawDataResult, IActivityStatsResult
    {
        private readonly ExportDataTable _table;

        public ActivityResult(ExportDataTable table)
        {
            _table = table;
        }

        public string Title
        {
            get { return _table.Title; }
        }

        public IExportDataTable ResultToDataTable()
        {
            return _table;
        }

        public string ToJSON()
        {
            JSONBuilder json = new JSONBuilder();
            json.OpenObject();
            json.Append("title", _table.Title);
            json.Append("columns", (object)_table.Headers);
            json.Append("rows", (object)_table.Rows);
            json.CloseObject();
            return json.ToString();
        }
    }
}
