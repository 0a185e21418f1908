// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// A list of sharings: an item's sharings, the sharings a request adds or removes, or a
    /// user's default sharings for a survey (saved in the DefaultSharings table, and given to
    /// each item the user creates in that survey).
    /// </summary>
    public class UserSharingCollection : List<UserSharing>, IUserSharingCollection, IUserSharingBaseCollection, IUserDefaultSharingCollection
    {
        public Exception LastException { get; private set; }

        public IUserSharingBaseCollection ToCollectionBase()
        {
            return this;
        }

        void IUserSharingBaseCollection.Add(IUserSharingBase sharing)
        {
            Add((UserSharing)sharing);
        }

        void IUserDefaultSharingCollection.Add(IUserDefaultSharing sharing)
        {
            Add((UserSharing)sharing);
        }

        /// <summary>
        /// Replaces the user's default sharings for the survey with this list.
        /// </summary>
        public bool Save(IUser user, int surveyId)
        {
            Query query = QueryFactory.GetQuery();
            string sql = "DELETE FROM [DefaultSharings] WHERE [UserId]=@user AND [SurveyId]=@survey;" + string.Concat(this.Select((s, i) =>
                " INSERT INTO [DefaultSharings] ([UserId], [SurveyId], [ContactType], [ContactId], [Permission], [Resharing])" +
                " VALUES (@user, @survey, @type" + i + ", @contact" + i + ", @permission" + i + ", @resharing" + i + ");"));
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@user", user.Id }, { "@survey", surveyId } };
            for (int i = 0; i < Count; i++)
            {
                parameters["@type" + i] = (int)this[i].UserEntityType;
                parameters["@contact" + i] = this[i].ContactId;
                parameters["@permission" + i] = this[i].Permission;
                parameters["@resharing" + i] = this[i].ResharingPermission;
            }
            if (query.Execute(sql, parameters) >= 0)
            {
                return true;
            }
            LastException = new Exception("error.cannotSave", query.LastException);
            return false;
        }

        public string ToJSON()
        {
            return JSON.JsonEncode(new ArrayList(this.Select(s => s.ToHashtable()).ToList()));
        }
    }
}
