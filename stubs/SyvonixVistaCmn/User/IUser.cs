// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.User
{
    public interface IUser
    {
        int Id { get; }
        string GUID { get; }
        string Login { get; set; }
        string Name { get; set; }
        string Email { get; set; }
        string AuthenticityToken { get; }
        int GroupId { get; }
        int RightId { get; }
        bool IsDisabled { get; }
        bool IsDeleted { get; }
        double DateOfPasswordChange { get; }
        string LastSessionId { get; }
        double LastSessionActivity { get; }
        int LastSurveyId { get; set; }
        int DefaultSurveyId { get; set; }
        int LanguageId { get; set; }
        string UIPreferences { get; set; }
        Exception LastException { get; }
        bool IsConcurrentSessionsDisabled();
        void SaveLastSessionId(string sessionId);
        void SaveLastSessionActivity();
        void UpdateLastConnection();
        bool SetPassword(string password);
        bool Save();
        string ToJSON();
    }
}
