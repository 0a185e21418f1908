// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// Requests send permissions from 0 to 3.
    /// </summary>
    public enum UserSharingPermission
    {
        Nothing = 0,
        Administration = 3
    }
}
