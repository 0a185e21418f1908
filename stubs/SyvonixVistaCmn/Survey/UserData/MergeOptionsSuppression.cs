// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// When active, rows (or columns) whose total is at most the threshold are left out.
    /// </summary>
    public class MergeOptionsSuppression : IMergeOptionsSuppression
    {
        public bool Activate { get; set; }
        public double ThresholdValue { get; set; }
    }
}
