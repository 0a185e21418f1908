// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public enum UserSharingResharing
    {
        None = 0,
        EnableResharing = 1
    }
}
