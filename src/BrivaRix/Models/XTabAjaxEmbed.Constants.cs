/*
 * Holds the fixed values and small private types that the other parts of the partial XTabAjaxEmbed
 * class share. Action lists the string names of operations, ExceptionLevel gives integer codes for
 * exceptions, and ResponseFormat names the two output formats. The private structs and the
 * ExecutionState enum carry intermediate results, and only code inside XTabAjaxEmbed can use them.
 * All values are compile-time constants, so another assembly that reads them keeps the value it
 * was built with until it is rebuilt.
 */
using System;
using System.Collections;
using System.Web;

using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;


namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : SyvonixVistaCmn.Core.IExceptionnable
    {
        #region Static members

        /// <summary>
        /// Each constant is the camel-case string for one operation, and its value mostly matches
        /// the C# name with a lowercase first letter. Changing a value changes every comparison or
        /// output that uses it.
        /// </summary>
        public static class Action
        {
            public const String Login = "login";
            public const String Logout = "logout";
            public const String Display = "display";
            public const String GetSurveys = "getSurveys";
            public const String GetSurveyStatus = "getSurveyStatus";
            public const String GetSurveySettings = "getSurveySettings";
            public const String SaveSurveySettings = "saveSurveySettings";
            public const String GetProfiles = "getProfiles";
            public const String SaveProfile = "saveProfile";
            public const String DeleteProfile = "deleteProfile";
            public const String GetQuestions = "getQuestions";
            public const String GetResponses = "getResponses";
            /// <summary>
            /// The string spells "SubPopulation" with a capital P, but the constant name uses
            /// "Subpopulation". Any code that compares against these values sees the string, not
            /// the C# name.
            /// </summary>
            public const String GetSubpopulation = "getSubPopulation";
            public const String GetSubpopulations = "getSubPopulations";
            public const String SaveSubpopulation = "saveSubPopulation";
            public const String DeleteSubpopulation = "deleteSubPopulation";
            public const String GetWaves = "getWaves";
            public const String GetUniverses = "getUniverses";
            public const String GetWeightings = "getWeightings";
            public const String GetLevels = "getLevels";
            public const String GetChartTemplates = "getChartTemplates";
            public const String SaveChartTemplate = "saveChartTemplate";
            public const String DeleteChartTemplate = "deleteChartTemplate";
            public const String GetTabStyles = "getTabStyles";
            public const String SaveTabStyle = "saveTabStyle";
            public const String DeleteTabStyle = "deleteTabStyle";
            /// <summary>
            /// As with the sub-population entries, the value capitalises "XTab" differently from
            /// the constant name.
            /// </summary>
            public const String GetXtabSettings = "getXTabSettings";
            public const String SaveXtabSettings = "saveXTabSettings";
            public const String DeleteXtabSettings = "deleteXTabSettings";

            public const String GetPortfolios = "getPortfolios";
            public const String GetPortfolioToken = "getPortfolioToken";
            public const String GetPortfolio = "getPortfolio";
            public const String SavePortfolio = "savePortfolio";
            public const String DeletePortfolio = "deletePortfolio";
            public const String GetPortfolioLinks = "getPortfolioLinks";
            public const String GetPortfolioLink = "getPortfolioLink";
            public const String SavePortfolioLink = "savePortfolioLink";
            public const String DeletePortfolioLink = "deletePortfolioLink";
            public const String GetPortfolioLinkLayouts = "getPortfolioLinkLayouts";
            public const String GetPortfolioLinkThemes = "getPortfolioLinkThemes";
            public const String SavePortfolioLinkTheme = "savePortfolioLinkTheme";
            public const String DeletePortfolioLinkTheme = "deletePortfolioLinkTheme";
            public const String GetPortfolioItems = "getPortfolioItems";
            public const String GetPortfolioItem = "getPortfolioItem";
            public const String SavePortfolioItem = "savePortfolioItem";
            public const String DeletePortfolioItem = "deletePortfolioItem";
            public const String MovePortfolioItems = "movePortfolioItems";

            public const String GetCalculatedQuestions = "getCalculatedQuestions";
            public const String SaveCalculatedQuestion = "saveCalculatedQuestion";
            public const String ValidateCalculatedQuestion = "validateCalculatedQuestion";
            public const String DeleteCalculatedQuestion = "deleteCalculatedQuestion";

            public const String ValidateCalculatedResponse = "validateCalculatedResponse";

            public const String GetCalculations = "getCalculations";
            public const String ValidateCalculation = "validateCalculation";

            public const String Search = "search";

            public const String GetInterviews = "getInterviews";

            /// <summary>
            /// Unlike most entries, this value is a short abbreviation and does not follow the
            /// constant name.
            /// </summary>
            public const String GetEncryptionAlgo = "getEncAl";

            public const String GetPages = "getPages";

            public const String LoadLocale = "loadLocale";
            public const String ValidateScript = "validateScript";
            public const String ValidateCleanupScript = "validateCleanupScript";
            public const String DoTransaction = "doTransaction";

            public const String GetUserInfo = "getUserInfo";
            public const String SaveUserInfo = "saveUserInfo";
            public const String GetLanguages = "getLanguages";
            public const String ExportTo = "exportTo";
            public const String GetSharings = "getSharings";
            public const String SaveSharing = "saveSharing";
            public const String DeleteSharing = "deleteSharing";
            public const String GetContacts = "getContacts";

            public const String CreateIFrame  = "createIFrame";

            public const String GetResources  = "getResources";
            public const String SaveResource  = "saveResource";
            public const String DeleteResource = "deleteResource";
            public const String GetActivity  = "getActivity";
            public const String GetActivityStats  = "getActivityStats";
            public const String GetActivityFilters  = "getActivityFilters";

        }
        /// <summary>
        /// These are plain Int32 constants, not an enum, so any integer fits where a level is
        /// expected. They are not in numeric order: Normal is 0, InvalidAuthenticityToken is 1 and
        /// Security is 10.
        /// </summary>
        public static class ExceptionLevel
        {
            public const Int32 Normal = 0;
            public const Int32 Security = 10;
            public const Int32 InvalidAuthenticityToken = 1;
        }
        public static class ResponseFormat
        {
            public const String JSON = "json";
            public const String HTML = "html";
        }

        /// <summary>
        /// Bundles the outcome for one calculated question: its results, an error count with the
        /// errors as JSON, and an exception. As a struct it is copied on assignment, but after a
        /// copy the reference fields still point to the same objects.
        /// </summary>
        private struct CalculatedQuestionResult
        {
            public ICalculatedQuestion Question;
            public ArrayList Results;
            public Int32 ErrorCount;
            public JSONBuilder Errors;
            public Exception Exception;
        }
        /// <summary>
        /// A default instance has a null Response, a Position of 0 and Enable set to false.
        /// </summary>
        private struct TotalResponse
        {
            public IResponse Response;
            public Int32 Position;
            public Boolean Enable;
        }

        /// <summary>
        /// Bundles what script validation yields: a result object, the Uglified text, and an
        /// exception in JSONBuilder form.
        /// </summary>
        private struct ValidateScriptResult
        {
            public Object Result;
            public String Uglified;
            public JSONBuilder Exception;
        }
        /// <summary>
        /// A three-way outcome: go on, or stop and return true or false. Continue is declared
        /// first, so it is the value 0 that an unset ExecutionState holds.
        /// </summary>
        private enum ExecutionState
        {
            Continue,
            ReturnTrue,
            ReturnFalse
        }
        #endregion Static members
    }
}
