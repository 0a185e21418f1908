// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IUserEntity
    {
        int Id { get; }
        UserEntityType Type { get; }
    }
}
