// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.User
{
    public static class UserSharingFactory
    {
        public static IUserSharingBaseCollection GetBaseCollection()
        {
            return new UserSharingCollection();
        }

        public static IUserSharingBase GetUserSharingBase(UserEntityType type, int contactId, int permission, int resharing)
        {
            return new UserSharing { UserEntityType = type, ContactId = contactId, Permission = permission, ResharingPermission = resharing };
        }

        /// <summary>
        /// The current user's resharing right on an item, as a UserSharingResharing value: the
        /// highest of the item's sharings that reach the user. Sharings are kept per item, whether
        /// or not it belongs to a survey, so searchGlobally changes nothing.
        /// </summary>
        public static int GetResharePermission(IContext context, string entityType, int entityId, bool searchGlobally)
        {
            if (context.User == null)
            {
                return (int)UserSharingResharing.None;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@entityType", entityType }, { "@entityId", entityId } };
            object value = QueryFactory.GetQuery().Scalar("SELECT MAX([Resharing]) FROM [Sharings] WHERE [EntityType]=@entityType AND [EntityId]=@entityId AND " +
                SharedWithUser(context.User, parameters), parameters);
            return value == null ? (int)UserSharingResharing.None : Convert.ToInt32(value);
        }

        /// <summary>
        /// The condition on the Sharings table that a sharing reaches the user: the user itself,
        /// its group, the company (all users) or everyone. Adds its parameters.
        /// </summary>
        public static string SharedWithUser(IUser user, IDictionary<string, object> parameters)
        {
            parameters["@sharedUserType"] = (int)UserEntityType.User;
            parameters["@sharedUser"] = user.Id;
            parameters["@sharedGroupType"] = (int)UserEntityType.GroupUsers;
            parameters["@sharedGroup"] = user.GroupId;
            parameters["@sharedCompanyType"] = (int)UserEntityType.CustomerUsers;
            parameters["@sharedAllType"] = (int)UserEntityType.All;
            return "(([ContactType]=@sharedUserType AND [ContactId]=@sharedUser) OR ([ContactType]=@sharedGroupType AND [ContactId]=@sharedGroup)" +
                " OR [ContactType] IN (@sharedCompanyType, @sharedAllType))";
        }

        public static IUserDefaultSharingCollection GetDefaultSharingCollection()
        {
            return new UserSharingCollection();
        }

        public static IUserDefaultSharing GetDefaultSharing()
        {
            return new UserSharing();
        }
    }
}
