/*
 * Declares the request parameter names that the XTabAjaxEmbed partial class reads, each as a
 * private string constant, together with the fields that hold the objects of one request. Because
 * the values are const, the compiler copies each literal into every place the constant is used, so
 * changing one value changes all those places together. The static table is shared by every
 * instance of the class, while the remaining fields belong to each instance separately.
 */
using System.Collections;
using System.Web;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;

namespace BrivaRix.Models
{
    /// <summary>
    /// Request parameters (their values are the wire names the client sends; FakeHttpRequest keeps
    /// only these keys) and the state of one request.
    /// </summary>
    public partial class XTabAjaxEmbed
    {
        /// <summary>
        /// The constants run alphabetically by name, except ParamKey, which sits last. Keep each
        /// value exactly as the client spells it.
        /// </summary>
        private const string ParamAction = "action";
        private const string ParamAfter = "after";
        private const string ParamAjaxApiVersion = "ajaxApiVersion";
        private const string ParamAppName = "appName";
        private const string ParamAppVersion = "appVersion";
        /// <summary>
        /// The constant's name and its wire value differ here ("AuthenticityToken" against
        /// "token"), as they do for the explicit token two lines below. Search code by the value,
        /// not the constant's name, when matching what a client sends.
        /// </summary>
        private const string ParamAuthenticityToken = "token";
        private const string ParamBefore = "before";
        private const string ParamCalculatedQuestion = "calculatedQuestion";
        private const string ParamCalculations = "calculations";
        private const string ParamCaption = "caption";
        private const string ParamCaptionInDimension = "captionInDimension";
        private const string ParamCaptionInTree = "captionInTree";
        private const string ParamChangeScriptOfCalculation = "changeScriptOfCalculation";
        private const string ParamChart = "chart";
        private const string ParamChartTemplate = "chartTemplate";
        private const string ParamColumns = "columns";
        private const string ParamConfirmSessionDisconnection = "confirmSessionDisconnection";
        private const string ParamCurrentSurveyOnly = "currentSurveyOnly";
        private const string ParamDefaultPortfolioItem = "defaultPortfolioItem";
        private const string ParamDefaultSurvey = "defaultSurvey";
        private const string ParamDefinition = "definition";
        private const string ParamDescription = "description";
        private const string ParamDimension = "dimension";
        private const string ParamEdges = "edges";
        private const string ParamEmail = "email";
        private const string ParamEntity = "entity";
        private const string ParamExpireAt = "expireAt";
        private const string ParamExplicitAuthenticityToken = "explicitToken";
        private const string ParamFields = "fields";
        private const string ParamFileFormat = "fileFormat";
        private const string ParamFileName = "fileName";
        private const string ParamFileNameFromTitle = "fileNameFromTitle";
        private const string ParamFormat = "format";
        private const string ParamFromIFrame = "fromIFrame";
        private const string ParamId = "id";
        private const string ParamIndex = "index";
        private const string ParamItems = "items";
        private const string ParamLanguage = "language";
        private const string ParamLayout = "layout";
        private const string ParamLazyLoading = "lazyLoading";
        private const string ParamLevel = "level";
        private const string ParamLinkId = "linkId";
        private const string ParamLocale = "locale";
        private const string ParamLogin = "login";
        private const string ParamMaxPerPage = "maxPerPage";
        private const string ParamName = "name";
        private const string ParamOverwrite = "overwrite";
        private const string ParamPageIndex = "pageIndex";
        private const string ParamPassword = "password";
        private const string ParamPasswordActual = "passwordActual";
        private const string ParamPasswordConfirm = "passwordConfirm";
        private const string ParamPortfolio = "portfolio";
        private const string ParamPortfolioItem = "portfolioItem";
        private const string ParamPortfolioItemToken = "portfolioItemToken";
        private const string ParamPortfolioLinkTheme = "portfolioLinkTheme";
        private const string ParamPortfolioToken = "portfolioToken";
        private const string ParamProfile = "profile";
        private const string ParamProfileColumns = "profileColumns";
        private const string ParamProfileEdges = "profileEdges";
        private const string ParamProfileRows = "profileRows";
        private const string ParamQuestion = "question";
        private const string ParamQuestions = "questions";
        private const string ParamResource = "resource";
        private const string ParamResources = "resources";
        private const string ParamResponses = "responses";
        private const string ParamRows = "rows";
        private const string ParamSSOKey = "ssoKey";
        private const string ParamScript = "script";
        private const string ParamSettings = "settings";
        private const string ParamSharings = "sharings";
        private const string ParamShortcut = "shortcut";
        private const string ParamSubPopulation = "subPopulation";
        private const string ParamSurvey = "survey";
        private const string ParamTabStyle = "tabStyle";
        private const string ParamTemporary = "temporary";
        private const string ParamTheme = "theme";
        private const string ParamTimeOffset = "timeOffset";
        private const string ParamTimer = "timer";
        private const string ParamTitle = "title";
        private const string ParamToBuild = "toBuild";
        private const string ParamTotalResponses = "totalResponses";
        private const string ParamTransactions = "transactions";
        private const string ParamType = "type";
        private const string ParamUIPreferences = "uiPreferences";
        private const string ParamUniverse = "universe";
        private const string ParamUseDefinition = "useDefinition";
        private const string ParamVerbose = "verbose";
        private const string ParamWaves = "waves";
        private const string ParamWeighting = "weighting";
        private const string ParamKey = "key";

        private const string ExplicitTokenSecretKey = "<EXPLICIT_TOKEN_SECRET_PLACEHOLDER>";
        private const string CookieAzure = "SyvonixVistaSSO";

        /// <summary>
        /// This field is static and has no initializer, so it is null until some code assigns it.
        /// Once assigned, the same table is seen by every instance of the class, and so by every
        /// request that the process serves.
        /// </summary>
        private static Hashtable _parametersWhiteList;

        /// <summary>
        /// These instance fields get no initializers here, so on a new instance each reference
        /// field is null. Any method that reads them must run after whatever code assigns them.
        /// </summary>
        private IContext _context;
        private FakeHttpRequest _request;
        private HttpResponse _response;
        private ISyvonixScriptAdapator _syvonixScriptAdaptor;
        private Query _query;
        private RequestCache _cache;
        private IActivityEvent _activityEvent;
        private IActivityEvent _transactionActivityEvent;
        /// <summary>
        /// On a new instance, the flag starts false and the three counters start at zero. Nothing
        /// in this part of the class changes them.
        /// </summary>
        private bool _isTransaction;
        private int _transactionItemCount;
        private int _transactionSuccessCount;
        private int _transactionErrorCount;
        /// <summary>
        /// These two fields are typed as interfaces, so any implementation of IPortfolio or
        /// IPortfolioItem can be stored in them.
        /// </summary>
        private IPortfolio _portfolio;
        private IPortfolioItem _portfolioItem;
    }
}
