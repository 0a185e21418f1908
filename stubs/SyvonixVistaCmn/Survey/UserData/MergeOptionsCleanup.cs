// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsCleanup : IMergeOptionsCleanup
    {
        public MergeOptionsCleanup()
        {
            CleanupScript = string.Empty;
        }

        public string CleanupScript { get; set; }
    }
}
