// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// What the library knows of the current request: who signed in and how, the survey and the
    /// client.
    /// </summary>
    public interface IContext
    {
        AuthenticationType Authentication { get; set; }
        IAuthorization Authorization { get; }
        IUser User { get; }
        ISurvey Survey { get; }
        ISurveySettings SurveySettings { get; }
        ISurveyPackage Package { get; }
        IPortfolioLink PortfolioLink { get; }
        ISyvonixVistaCtrl SyvonixVistaCtrl { get; }
        string SessionId { get; set; }
        string ClientApplicationName { get; }
        string ClientApplicationVersion { get; set; }
        string AjaxFrameworkVersion { get; set; }
        int ClientTimeOffset { get; set; }
        string IpAddress { get; set; }
        string UrlReferrer { get; set; }
        void SetCurrentUser(IUser user);
        void SetCurrentSurvey(ISurvey survey);
        void SetPortfolioLink(IPortfolioLink link);
        bool IsAllowedSurvey(int surveyId);
        void DestroySyvonixVistaCtrl();
    }
}
