// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// Whom the user can share with: the other users of its group, its group and the company
    /// (the one organization, all users). A right with "seeAllContacts" sees every user and every
    /// group, and everyone ("all").
    /// </summary>
    public class UserContactCollection : IUserContactCollection
    {
        private const string ContactsSql =
            "SELECT @user AS [Type], [Id], [GUID], [Name], [IsDeleted] FROM [Users] WHERE [Id]<>@me AND ([GroupId]=@group OR @seeAll=1) " +
            "UNION ALL SELECT @groupUsers, [Id], [GUID], [Name], [IsDeleted] FROM [Groups] WHERE [Id]=@group OR @seeAll=1 " +
            "UNION ALL SELECT @company, [Id], [GUID], [Name], [IsDeleted] FROM [Companies] ORDER BY 1, 4";

        private List<UserEntity> _contacts = new List<UserEntity>();

        public UserContactCollection(IContext context)
        {
            IUser user = context.User;
            SeeAll = context.Authorization != null && context.Authorization.GetPermission("seeAllContacts") > 0;
            if (user == null)
            {
                return;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@user", (int)UserEntityType.User }, { "@groupUsers", (int)UserEntityType.GroupUsers },
                { "@company", (int)UserEntityType.CustomerUsers }, { "@me", user.Id }, { "@group", user.GroupId }, { "@seeAll", SeeAll ? 1 : 0 }
            };
            _contacts = DbObjectComposite.Select(context, Table.Users, ContactsSql, parameters).Select(row => new UserEntity
            {
                Type = (UserEntityType)row.GetInt("Type"),
                Id = row.Id,
                GUID = row.GetString("GUID"),
                Name = row.GetString("Name"),
                IsDeleted = row.GetBool("IsDeleted")
            }).ToList();
        }

        public bool SeeAll { get; private set; }

        /// <summary>
        /// The contact of this kind and GUID; a deleted one only with includeRemoved (so a
        /// sharing with it can still be withdrawn).
        /// </summary>
        public IUserEntity GetContact(UserEntityType type, string guid, bool includeRemoved = false)
        {
            if (type == UserEntityType.All)
            {
                return SeeAll || includeRemoved ? new UserEntity { Type = UserEntityType.All } : null;
            }
            return _contacts.FirstOrDefault(c => c.Type == type && c.GUID == guid && (includeRemoved || !c.IsDeleted));
        }

        /// <summary>
        /// The contacts as [{type, guid, name}], everyone first when the user sees all.
        /// </summary>
        public string ToJSON()
        {
            ArrayList list = new ArrayList();
            if (SeeAll)
            {
                list.Add(new UserEntity { Type = UserEntityType.All }.ToHashtable());
            }
            foreach (UserEntity contact in _contacts.Where(c => !c.IsDeleted))
            {
                list.Add(contact.ToHashtable());
            }
            return JSON.JsonEncode(list);
        }
    }
}
