// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Core
{
    public class Context : IContext
    {
        public Context(string clientApplicationName)
        {
            ClientApplicationName = clientApplicationName ?? string.Empty;
            SessionId = string.Empty;
        }

        public AuthenticationType Authentication { get; set; }
        public IAuthorization Authorization { get; private set; }
        public IUser User { get; private set; }
        public ISurvey Survey { get; private set; }
        public ISurveySettings SurveySettings { get; private set; }
        public IPortfolioLink PortfolioLink { get; private set; }
        public ISyvonixVistaCtrl SyvonixVistaCtrl { get; private set; }
        public string SessionId { get; set; }
        public string ClientApplicationName { get; private set; }
        public string ClientApplicationVersion { get; set; }
        public string AjaxFrameworkVersion { get; set; }
        public int ClientTimeOffset { get; set; }
        public string IpAddress { get; set; }
        public string UrlReferrer { get; set; }

        /// <summary>
        /// The activity event of the action running now.
        /// </summary>
        internal ActivityEvent ActivityEvent { get; set; }

        /// <summary>
        /// The package of the current survey: the survey itself.
        /// </summary>
        public ISurveyPackage Package
        {
            get { return Survey as ISurveyPackage; }
        }

        /// <summary>
        /// Binds the signed-in user and its right. A user signed in with no other way set yet is a
        /// viewer user (a full session), whose context starts from its last survey.
        /// </summary>
        public void SetCurrentUser(IUser user)
        {
            User = user;
            Authorization = user == null ? null : new Right(this, user.RightId);
            if (user != null && Authentication == AuthenticationType.None)
            {
                Authentication = AuthenticationType.SyvonixVistaViewerUser;
                SetCurrentSurvey(SurveyFactory.GetSurvey(this, user.LastSurveyId));
            }
        }

        /// <summary>
        /// Binds the survey, the user's settings for it and a control of it (destroyed after the
        /// action).
        /// </summary>
        public void SetCurrentSurvey(ISurvey survey)
        {
            Survey = survey;
            SyvonixVistaCtrl = survey == null ? null : new SyvonixVistaCtrl();
            SurveySettings = survey == null ? null : SurveySettingsFactory.GetSurveySettings(this, eSurveySettingsLoadMode.None);
        }

        public void SetPortfolioLink(IPortfolioLink link)
        {
            PortfolioLink = link;
            Authentication = AuthenticationType.PortfolioLink;
        }

        /// <summary>
        /// A user may open the surveys of its group.
        /// </summary>
        public bool IsAllowedSurvey(int surveyId)
        {
            SurveyData survey = SurveyFactory.GetSurvey(this, surveyId) as SurveyData;
            return User != null && survey != null && survey.GroupId == User.GroupId;
        }

        public void DestroySyvonixVistaCtrl()
        {
            SyvonixVistaCtrl = null;
        }
    }
}
