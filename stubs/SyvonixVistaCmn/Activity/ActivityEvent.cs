// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Survey.UserData;
using Column = SyvonixVistaCmn.DataAccessLayer.Schemas.Table.ReportActivity;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// One logged request, a row of the Activity table: inserted when created (a child of its
    /// parent's row inside a transaction), updated by UpdateSurvey and Close. The entity is the
    /// request's entity parameter, else the action's noun ("deleteTabStyle": "tabstyle"), and
    /// its id the request's numeric id.
    /// </summary>
    public class ActivityEvent : IActivityEvent
    {
        private static readonly string Version = typeof(ActivityEvent).Assembly.GetName().Version.ToString();
        private static int _webServerId;
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private readonly DbObjectComposite _row;

        public ActivityEvent(IContext context, ActivityEvent parent, string source, string action, string request)
        {
            Parent = parent;
            Hashtable parameters = JSON.JsonDecode(request ?? string.Empty) as Hashtable ?? new Hashtable();
            string entity = parameters["entity"] as string ?? Regex.Replace(action ?? string.Empty, "^[a-z]+", string.Empty);
            int entityId;
            _row = new DbObjectComposite(context, Table.Activity);
            _row[Column.ParentId] = parent == null ? null : (object)parent._row.Id;
            _row[Column.QueryId] = Guid.NewGuid().ToString();
            _row[Column.Source] = source;
            _row[Column.Action] = action;
            _row[Column.Request] = request;
            _row[Column.EntityType] = entity == string.Empty ? null : entity.ToLowerInvariant();
            _row[Column.EntityId] = int.TryParse(Convert.ToString(parameters["id"]), out entityId) ? (object)entityId : null;
            _row[Column.ServerTimeCreation] = DateTime.Now;
            _row[Column.ClientTimeCreation] = DateTime.UtcNow.AddMinutes(-context.ClientTimeOffset);
            _row[Column.AjaxFrameworkVersion] = context.AjaxFrameworkVersion;
            _row[Column.ServerAPIVersion] = Version;
            _row[Column.ClientAppName] = context.ClientApplicationName;
            _row[Column.ClientAppVersion] = context.ClientApplicationVersion;
            _row[Column.HostAppName] = SyvonixVistaCmnApi.HostApplication.Name;
            _row[Column.HostAppVersion] = Version;
            _row[Column.UrlReferrer] = context.UrlReferrer;
            _row[Column.IPAddress] = context.IpAddress;
            _row[Column.WebServerId] = WebServerId();
            Save();
            Context current = context as Context;
            if (current != null)
            {
                current.ActivityEvent = this;
            }
        }

        private ActivityEvent Parent { get; set; }

        public bool IsClosed { get; private set; }

        public void Close(int errorCode, string responseMeta)
        {
            _watch.Stop();
            IsClosed = true;
            _row[Column.ErrorCode] = errorCode;
            _row[Column.ResponseMeta] = responseMeta;
            _row[Column.ElapsedTimeMs] = _watch.ElapsedMilliseconds;
            Save();
        }

        public void UpdateSurvey()
        {
            if (_row.Context.Survey != null)
            {
                _row[Column.SurveyId] = _row.Context.Survey.Id;
                Save();
            }
        }

        /// <summary>
        /// Closes the context's open event and its open parents as successful: a file download
        /// ends the response before the action's own Close.
        /// </summary>
        public static void CloseOpen(IContext context, string responseMeta)
        {
            Context current = context as Context;
            for (ActivityEvent e = current == null ? null : current.ActivityEvent; e != null && !e.IsClosed; e = e.Parent)
            {
                e.Close(0, responseMeta);
            }
        }

        /// <summary>
        /// Saves the row with who is signed in now (a login signs in after the event starts).
        /// </summary>
        private void Save()
        {
            IContext context = _row.Context;
            _row[Column.SessionId] = context.SessionId;
            _row[Column.AuthContext] = context.Authentication.ToString();
            _row[Column.UserId] = context.User == null ? null : context.User.GUID;
            _row.Save();
        }

        /// <summary>
        /// The id of this machine in Servers, added the first time.
        /// </summary>
        private static int WebServerId()
        {
            if (_webServerId == 0)
            {
                Query query = QueryFactory.GetQuery();
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "@name", Environment.MachineName } };
                query.Execute("INSERT IGNORE INTO [Servers] ([Name]) VALUES (@name)", parameters);
                _webServerId = Convert.ToInt32(query.Scalar("SELECT [Id] FROM [Servers] WHERE [Name]=@name", parameters) ?? 0);
            }
            return _webServerId;
        }
    }
}
