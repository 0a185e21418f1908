// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Activity
{
    public static class ActivityFactory
    {
        public static IActivityEvent CreateNewActivityEvent(IContext context, string source, string action, string request)
        {
            return new ActivityEvent(context, null, source, action, request);
        }

        public static IActivityEvent CreateNewActivityEvent(IContext context, IActivityEvent parent, string source, string action, string request)
        {
            return new ActivityEvent(context, parent, source, action, request);
        }

        public static IActivityRawDataDefinition GetRawDataDefinition(IContext context)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static IActivityStatsDefinition GetStatsDefinition(IContext context)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static IActivityFilters GetFilters(IContext context)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static IActivityRawData GetRawData(IContext context, IActivityRawDataDefinition definition)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static IActivityStats GetStats(IContext context, IActivityStatsDefinition definition)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }
    }
}
