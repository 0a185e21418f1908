// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Activity
{
    /// <summary>
    /// The activity statistics: requests, errors and average time per action.
    /// </summary>
    public class ActivityStatsDefinition : IActivityStatsDefinition
    {
    }
}
