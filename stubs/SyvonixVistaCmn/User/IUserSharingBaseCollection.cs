// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IUserSharingBaseCollection
    {
        int Count { get; }
        void Add(IUserSharingBase sharing);
        string ToJSON();
    }
}
