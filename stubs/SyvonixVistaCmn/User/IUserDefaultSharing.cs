// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IUserDefaultSharing
    {
        UserEntityType UserEntityType { get; set; }
        int ContactId { get; set; }
        int Permission { get; set; }
        int ResharingPermission { get; set; }
    }
}
