// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsSuppression
    {
        bool Activate { get; set; }

        double ThresholdValue { get; set; }
    }
}
