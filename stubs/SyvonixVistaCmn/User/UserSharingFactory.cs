// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.User
{
    public static class UserSharingFactory
    {
        public static IUserSharingBaseCollection GetBaseCollection()
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IUserSharingBase GetUserSharingBase(UserEntityType type, int contactId, int permission, int resharing)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        /// <summary>
        /// The current user's resharing right on an item, as a UserSharingResharing value.
        /// </summary>
        public static int GetResharePermission(IContext context, string entityType, int entityId, bool searchGlobally)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IUserDefaultSharingCollection GetDefaultSharingCollection()
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IUserDefaultSharing GetDefaultSharing()
        {
            throw new NotImplementedException("Resources and sharing");
        }
    }
}
