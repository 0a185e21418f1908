// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IUserSharingCollection
    {
        IUserSharingBaseCollection ToCollectionBase();
    }
}
