// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.User
{
    public interface IUserDefaultSharingCollection
    {
        Exception LastException { get; }
        void Add(IUserDefaultSharing sharing);
        bool Save(IUser user, int surveyId);
    }
}
