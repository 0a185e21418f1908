// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer.Schemas
{
    /// <summary>
    /// The tables of the database. Entities kept per survey are typed
    /// ITableSchemaEntityBelongsToSurvey, the others ITableSchemaEntity.
    /// </summary>
    public class Table
    {
        public static readonly UsersTableSchema Users = new UsersTableSchema();
        public static readonly ITableSchemaEntityBelongsToSurvey CalculatedQuestions = new TableSchemaEntity("CalculatedQuestions", "calculatedquestion");
        public static readonly ITableSchemaEntityBelongsToSurvey SubPopulations = new TableSchemaEntity("SubPopulations", "subpopulation");
        public static readonly ITableSchemaEntityBelongsToSurvey ProfileQuestions = new TableSchemaEntity("ProfileQuestions", "profile");
        public static readonly ITableSchemaEntityBelongsToSurvey Weightings = new TableSchemaEntity("Weightings", "weighting");
        public static readonly ITableSchemaEntity XTabSettings = new TableSchemaEntity("XTabSettings", "xtabsettings");
        public static readonly ITableSchemaEntityBelongsToSurvey Portfolios = new TableSchemaEntity("Portfolios", "portfolio");
        public static readonly PortfolioItemsTableSchema PortfolioItems = new PortfolioItemsTableSchema();
        public static readonly ITableSchemaEntityBelongsToSurvey PortfolioLinks = new TableSchemaEntity("PortfolioLinks", "portfoliolink");
        public static readonly ITableSchemaEntity TabStyles = new TableSchemaEntity("TabStyles", "tabstyle");
        public static readonly ITableSchemaEntity ChartTemplates = new TableSchemaEntity("ChartTemplates", "charttemplate");
        public static readonly ITableSchemaEntity PortfolioLinksLayouts = new TableSchemaEntity("PortfolioLinksLayouts", "portfoliolinklayout");
        public static readonly ITableSchemaEntity PortfolioLinksThemes = new TableSchemaEntity("PortfolioLinksThemes", "portfoliolinktheme");
        public static readonly ITableSchemaEntity Resources = new TableSchemaEntity("Resources", "resource");
        public static readonly ITableSchemaEntity Activity = new TableSchemaEntity("Activity", "activity");

        /// <summary>
        /// The columns of the activity log (table Activity). UserId holds the user's GUID; the
        /// server ids are rows of Servers.
        /// </summary>
        public static class ReportActivity
        {
            public const string Id = "Id";
            public const string ParentId = "ParentId";
            public const string QueryId = "QueryId";
            public const string SessionId = "SessionId";
            public const string Source = "Source";
            public const string Action = "Action";
            public const string Request = "Request";
            public const string ErrorCode = "ErrorCode";
            public const string ResponseMeta = "ResponseMeta";
            public const string EntityType = "EntityType";
            public const string EntityId = "EntityId";
            public const string ServerTimeCreation = "ServerTimeCreation";
            public const string ClientTimeCreation = "ClientTimeCreation";
            public const string ElapsedTimeMs = "ElapsedTimeMs";
            public const string AjaxFrameworkVersion = "AjaxFrameworkVersion";
            public const string ServerAPIVersion = "ServerAPIVersion";
            public const string ClientAppName = "ClientAppName";
            public const string ClientAppVersion = "ClientAppVersion";
            public const string HostAppName = "HostAppName";
            public const string HostAppVersion = "HostAppVersion";
            public const string UrlReferrer = "UrlReferrer";
            public const string IPAddress = "IPAddress";
            public const string AuthContext = "AuthContext";
            public const string UserId = "UserId";
            public const string SurveyId = "SurveyId";
            public const string WebServerId = "WebServerId";
            public const string AVSServerId = "AVSServerId";
            public const string AVSLogId = "AVSLogId";
        }
    }
}
