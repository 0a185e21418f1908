// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsCleanup
    {
        string CleanupScript { get; set; }
    }
}
