// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// What the signed-in user may do.
    /// </summary>
    public interface IAuthorization
    {
        /// <summary>
        /// The permission (Permission values) on a kind of entity; 0 when none.
        /// </summary>
        int GetPermission(string key);

        /// <summary>
        /// Whether an item of a section (e.g. "properties", "tabStyles") is available.
        /// </summary>
        bool IsAccessible(string parentKey, string key);
    }
}
