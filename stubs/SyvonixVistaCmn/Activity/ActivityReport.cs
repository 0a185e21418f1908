// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// A query on the activity log of the signed-in user's group (a: Activity, u: Users,
    /// s: Surveys, w and v: the web and AVS Servers); its result is a table named by the title.
    /// </summary>
    public class ActivityReport : IActivityRawData, IActivityStats
    {
        private readonly IContext _context;
        private readonly string _title;
        private readonly string _columns;
        private readonly string _tail;

        public ActivityReport(IContext context, string title, string columns, string tail)
        {
            _context = context;
            _title = title;
            _columns = columns;
            _tail = tail;
        }

        public Exception LastException { get; private set; }

        public ActivityResult Result { get; private set; }

        IActivityRawDataResult IActivityRawData.Result
        {
            get { return Result; }
        }

        IActivityStatsResult IActivityStats.Result
        {
            get { return Result; }
        }

        public bool Execute()
        {
            if (_context.User == null)
            {
                LastException = new Exception("error.unauthorizedQuery");
                return false;
            }
            Query query = QueryFactory.GetQuery();
            IDataReader reader = query.GetReader("SELECT " + _columns + " FROM [Activity] a JOIN [Users] u ON u.[GUID]=a.[UserId]" +
                " LEFT JOIN [Surveys] s ON s.[Id]=a.[SurveyId] LEFT JOIN [Servers] w ON w.[Id]=a.[WebServerId]" +
                " LEFT JOIN [Servers] v ON v.[Id]=a.[AVSServerId] WHERE u.[GroupId]=@group " + _tail,
                new Dictionary<string, object> { { "@group", _context.User.GroupId } });
            if (reader == null)
            {
                LastException = new Exception("error.unhandleError", query.LastException);
                return false;
            }
            using (reader)
            {
                ExportDataTable table = new ExportDataTable(_title, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
                while (reader.Read())
                {
                    table.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Value(reader.GetValue(i))).ToArray());
                }
                Result = new ActivityResult(table);
            }
            return true;
        }

        private static object Value(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (value is decimal)
            {
                return Convert.ToDouble(value);
            }
            return value is DBNull ? null : value;
        }
    }
}
