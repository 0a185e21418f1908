// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Specialized;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// The total responses of the rows, columns and edges, read from and written to JSON.
    /// </summary>
    public class SurveySettingsTotalResponses : ISurveySettingsTotalResponses
    {
        private readonly TotalResponseSetting _row;
        private readonly TotalResponseSetting _column;
        private readonly TotalResponseSetting _edge;

        public SurveySettingsTotalResponses(IDictionary json)
        {
            json = json ?? new Hashtable();
            _row = new TotalResponseSetting(json["rows"] as IDictionary);
            _column = new TotalResponseSetting(json["columns"] as IDictionary);
            _edge = new TotalResponseSetting(json["edges"] as IDictionary);
        }

        public ITotalResponse Row { get { return _row; } }
        public ITotalResponse Column { get { return _column; } }
        public ITotalResponse Edge { get { return _edge; } }

        public IDictionary ToDictionary()
        {
            return new OrderedDictionary { { "rows", _row.ToDictionary() }, { "columns", _column.ToDictionary() }, { "edges", _edge.ToDictionary() } };
        }
    }
}
