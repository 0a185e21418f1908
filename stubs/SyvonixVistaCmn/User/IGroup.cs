// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IGroup
    {
        int Id { get; }

        /// <summary>
        /// The OLE Automation date when the group's licence ends; 0 when it never does.
        /// </summary>
        double LicenceExpiration { get; }
    }
}
