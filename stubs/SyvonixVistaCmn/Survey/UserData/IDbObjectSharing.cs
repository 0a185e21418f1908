// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A stored item that can be shared with contacts.
    /// </summary>
    public interface IDbObjectSharing
    {
        int Id { get; }
        int CreatedBy { get; }
        Exception LastException { get; }
        bool SaveSharing(IUserSharingBaseCollection sharings);
        bool DeleteSharing(IUserSharingBaseCollection sharings);
        IUserSharingCollection GetSharings();
    }
}
