// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsSuppressions
    {
        IMergeOptionsSuppression Row { get; }

        IMergeOptionsSuppression Column { get; }

        IMergeOptionsSuppression Edge { get; }

        bool Enabled3WaySuppression { get; set; }
    }
}
