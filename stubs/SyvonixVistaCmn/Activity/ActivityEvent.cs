// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Diagnostics;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// One logged request, kept in memory; it is not written to the database.
    /// </summary>
    public class ActivityEvent : IActivityEvent
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public ActivityEvent(IContext context, IActivityEvent parent, string source, string action, string request)
        {
            Context = context;
            Parent = parent;
            Source = source;
            Action = action;
            Request = request;
            ServerTimeCreation = DateTime.Now;
        }

        public IContext Context { get; private set; }

        public IActivityEvent Parent { get; private set; }

        public string Source { get; private set; }

        public string Action { get; private set; }

        public string Request { get; private set; }

        public DateTime ServerTimeCreation { get; private set; }

        public int SurveyId { get; private set; }

        public bool IsClosed { get; private set; }

        public int ErrorCode { get; private set; }

        public string ResponseMeta { get; private set; }

        public long ElapsedTimeMs { get; private set; }

        public void Close(int errorCode, string responseMeta)
        {
            _watch.Stop();
            ErrorCode = errorCode;
            ResponseMeta = responseMeta;
            ElapsedTimeMs = _watch.ElapsedMilliseconds;
            IsClosed = true;
        }

        public void UpdateSurvey()
        {
            if (Context != null && Context.Survey != null)
            {
                SurveyId = Context.Survey.Id;
            }
        }
    }
}
