// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public interface IUserContactCollection
    {
        /// <summary>
        /// Whether the user may share with anyone, not only with the listed contacts.
        /// </summary>
        bool SeeAll { get; }

        IUserEntity GetContact(UserEntityType type, string guid, bool includeRemoved = false);

        string ToJSON();
    }
}
