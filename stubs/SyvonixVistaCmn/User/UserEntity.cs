// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// A contact: a user, a group, the company or everyone (Id 0), with the GUID and the name
    /// the client shows and sends back.
    /// </summary>
    public class UserEntity : IUserEntity
    {
        public int Id { get; set; }
        public UserEntityType Type { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The name the requests give the kind of contact ("user", "group", "company", "all").
        /// </summary>
        public static string TypeName(UserEntityType type)
        {
            switch (type)
            {
                case UserEntityType.User: return "user";
                case UserEntityType.GroupUsers: return "group";
                case UserEntityType.CustomerUsers: return "company";
                default: return "all";
            }
        }

        public Hashtable ToHashtable()
        {
            return new Hashtable { { "type", TypeName(Type) }, { "guid", GUID ?? string.Empty }, { "name", Name ?? string.Empty } };
        }
    }
}
