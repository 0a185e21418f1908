// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// A sharing with one contact (or a user's default sharing): the contact, the permission
    /// (UserSharingPermission) and whether the contact may share the item further.
    /// </summary>
    public class UserSharing : IUserSharingBase, IUserDefaultSharing
    {
        public UserEntityType UserEntityType { get; set; }
        public int ContactId { get; set; }
        public int Permission { get; set; }
        public int ResharingPermission { get; set; }

        /// <summary>
        /// The contact's GUID and name, when read from the database.
        /// </summary>
        public string ContactGUID { get; set; }
        public string ContactName { get; set; }

        public Hashtable ToHashtable()
        {
            Hashtable sharing = new UserEntity { Type = UserEntityType, GUID = ContactGUID, Name = ContactName }.ToHashtable();
            sharing["permission"] = Permission;
            sharing["resharing"] = ResharingPermission;
            return sharing;
        }
    }
}
