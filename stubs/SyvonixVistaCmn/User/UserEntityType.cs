// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// Kinds of contact an item is shared with: a user, a group's users, the company's users
    /// (the one organization), or everyone. Everyone goes by two names in the callers ("all"
    /// is All, and Organization with contact id 0): one value.
    /// </summary>
    public enum UserEntityType
    {
        User = 1,
        GroupUsers = 2,
        CustomerUsers = 3,
        All = 4,
        Organization = All
    }
}
