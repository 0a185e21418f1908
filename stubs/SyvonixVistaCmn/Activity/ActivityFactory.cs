// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// The activity log: events written as actions run, and the reports read from it (the rows,
    /// statistics per action and the values to filter on), limited to the users of the signed-in
    /// user's group.
    /// </summary>
    public static class ActivityFactory
    {
        public static IActivityEvent CreateNewActivityEvent(IContext context, string source, string action, string request)
        {
            return new ActivityEvent(context, null, source, action, request);
        }

        public static IActivityEvent CreateNewActivityEvent(IContext context, IActivityEvent parent, string source, string action, string request)
        {
            return new ActivityEvent(context, parent as ActivityEvent, source, action, request);
        }

        public static IActivityRawDataDefinition GetRawDataDefinition(IContext context)
        {
            return new ActivityRawDataDefinition();
        }

        public static IActivityStatsDefinition GetStatsDefinition(IContext context)
        {
            return new ActivityStatsDefinition();
        }

        public static IActivityFilters GetFilters(IContext context)
        {
            return new ActivityFilters(context);
        }

        public static IActivityRawData GetRawData(IContext context, IActivityRawDataDefinition definition)
        {
            return new ActivityReport(context, "Activity", ((ActivityRawDataDefinition)definition).SelectList, "ORDER BY a.[Id] DESC");
        }

        public static IActivityStats GetStats(IContext context, IActivityStatsDefinition definition)
        {
            return new ActivityReport(context, "Activity statistics",
                "a.[Action] AS [Action], COUNT(*) AS [Count], SUM(CASE WHEN a.[ErrorCode]<>0 THEN 1 ELSE 0 END) AS [Errors], " +
                "ROUND(AVG(a.[ElapsedTimeMs])) AS [AverageElapsedTimeMs]",
                "GROUP BY a.[Action] ORDER BY a.[Action]");
        }
    }
}
