/*
 * Handles one embedded cross-tab AJAX request by routing the request's action name to a handler
 * that reads parameters from _request, works through _context, and reports a single outcome
 * through SetSuccessOutput or SetException. Execute runs three steps in order: BeforeExecute
 * settles actions that need no authentication and sets up authentication, DoExecute runs either a
 * single action or a transaction, and AfterExecute calls DestroySyvonixVistaCtrl. For single
 * actions, ExecuteAction records an activity event, loads the survey, reads output formats and
 * tries the cache. It then picks a whitelist of allowed actions by the context's authentication
 * type. The handlers here cover user profile updates, script validation, weightings and saved
 * cross-tab settings.
 */
using System;
using System.Collections;
using System.Linq;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Security.XSS;

namespace BrivaRix.Models
{
    /// <summary>
    /// This class contains the logic allowing to handle XTab query from embed or iframe code.
    /// </summary>
    public partial class XTabAjaxEmbed : SyvonixVistaCmn.Core.IExceptionnable
    {
        /// <summary>
        /// Updates the current user's password, login, name, default survey, language, email and UI
        /// preferences from whichever parameters are present. Every failed check sets an error key
        /// and returns false. Password and login changes are saved first, and only when one of them
        /// was sent. The other fields are applied to the same user object and stored by the final
        /// Save, so the user is saved twice when a password or login change comes with other
        /// fields.
        /// </summary>
        private bool ExecuteSaveUserInfo()
        {
            bool save = false;
            // Sending a new password requires the current password and a confirmation. All three
            // are decrypted before they are compared, so the comparisons work on plain text.
            if (_request.Contains(ParamPassword))
            {
                save = true;
                if (!_request.Contains(ParamPasswordActual) || !_request.Contains(ParamPasswordConfirm))
                {
                    SetException("error.expectedActualAndConfirmPassword");
                    return false;
                }
                string newPassword = _request[ParamPassword].ToString();
                string currentPassword = _request[ParamPasswordActual].ToString();
                string confirmPassword = _request[ParamPasswordConfirm].ToString();

                newPassword = Decrypt(newPassword);
                currentPassword = Decrypt(currentPassword);
                confirmPassword = Decrypt(confirmPassword);

                if (newPassword != confirmPassword)
                {
                    SetException("error.passwordDoesntMatchConfirm");
                    return false;
                }
                if (string.IsNullOrWhiteSpace(newPassword))
                {
                    SetException("error.incorrectPassword");
                    return false;
                }
                // The current password is checked by looking up the logged-in user's login with
                // it. A null lookup returns false with no error key set here.
                SyvonixVistaCmn.User.IUser user = FindUser(_context.User.Login, currentPassword);
                if (user == null)
                {
                    return false;
                }
                // The credentials must resolve to the session's own user, so a valid login and
                // password that belong to another account still fail.
                if (_context.User.Id != user.Id)
                {
                    SetException("error.incorrectLoginOrPwd");
                    return false;
                }
                // The user's right maps the PasswordQuality authentication level to a minimum
                // strength. Default, Diabled and any unlisted level require Poor, One requires
                // Mediocre, Two requires Good and Three requires Great.
                SyvonixVistaCmn.User.Right right = new SyvonixVistaCmn.User.Right(_context, _context.User.RightId);
                SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel expectedQualityLevel;
                switch (right.Authentication["PasswordQuality"].Level)
                {
                    case SyvonixVistaCmn.User.Right.Level.Default:
                    case SyvonixVistaCmn.User.Right.Level.Diabled:
                        expectedQualityLevel = SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Poor;
                        break;
                    case SyvonixVistaCmn.User.Right.Level.One:
                        expectedQualityLevel = SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Mediocre;
                        break;
                    case SyvonixVistaCmn.User.Right.Level.Two:
                        expectedQualityLevel = SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Good;
                        break;
                    case SyvonixVistaCmn.User.Right.Level.Three:
                        expectedQualityLevel = SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Great;
                        break;
                    default:
                        expectedQualityLevel = SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Poor;
                        break;
                }
                SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel pwdLevel = SyvonixVistaCmn.Security.PasswordPolicy.GetQualityLevel(newPassword);
                // Compares the enum values by their order. For example, a Level.Two right requires
                // Good, so a password rated below Good fails with
                // error.expectedGoodPasswordQuality.
                if (pwdLevel < expectedQualityLevel)
                {
                    // The Mediocre key is the fallback for every expected level other than Good
                    // and Great, including Poor.
                    string errorMessageKey = "error.expectedMediocrePasswordQuality";
                    switch (expectedQualityLevel)
                    {
                        case SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Good:
                            errorMessageKey = "error.expectedGoodPasswordQuality";
                            break;
                        case SyvonixVistaCmn.Security.PasswordPolicy.eQualityLevel.Great:
                            errorMessageKey = "error.expectedGreatPasswordQuality";
                            break;
                    }
                    SetException(errorMessageKey);
                    return false;
                }
                // SetPassword reports failure through its return value. The message from the
                // user's LastException is passed to SetException when there is one.
                if (!_context.User.SetPassword(newPassword))
                {
                    string message = _context.User.LastException != null ? _context.User.LastException.Message : "error.unhandleError";
                    SetException(message);
                    return false;
                }
            }
            // Setting `save` here makes the first Save below run even when no password was sent.
            if (_request.Contains(ParamLogin))
            {
                save = true;
                string login = _request[ParamLogin].ToString();
                // The login is rejected instead of being silently cleaned. If RequestCleaner.Clean
                // changes the value at all, the request fails with error.unexpectedCharacters.
                if (login != RequestCleaner.Clean(login))
                {
                    SetException("error.unexpectedCharacters");
                    return false;
                }
                _context.User.Login = login;
            }
            // This first save stores the password or login change before any other field is
            // validated. A later validation failure therefore still leaves those changes saved.
            if (save && !_context.User.Save())
            {
                string message = "error.unhandleError";
                if (_context.User.LastException != null)
                {
                    message = _context.User.LastException.Message;
                }
                SetException(message);
                return false;
            }
            // Unlike the login, the name is stored in cleaned form without being rejected.
            if (_request.Contains(ParamName))
            {
                _context.User.Name = RequestCleaner.Clean(_request[ParamName].ToString());
            }
            // A numeric value is treated as an id and any other value as a survey name. A positive
            // id must resolve through ValidateSurvey. The values 0 and -1 are stored as they are,
            // with no lookup, and any other negative number fails with error.cannotFoundSurvey.
            if (_request.Contains(ParamDefaultSurvey))
            {
                string surveyIdOrName = _request[ParamDefaultSurvey].ToString();
                int surveyId;
                if (SyvonixVistaCmn.Core.MathUsefull.IsNumber(surveyIdOrName))
                {
                    surveyId = SyvonixVistaCmn.Core.Converter.ToInt(surveyIdOrName);
                    if (surveyId > 0)
                    {
                        SyvonixVistaCmn.Survey.ISurvey survey = SyvonixVistaCmn.Survey.SurveyFactory.GetSurvey(_context, surveyId);
                        if (!ValidateSurvey(survey))
                        {
                            return false;
                        }
                    }
                    else if (surveyId != -1 && surveyId != 0)
                    {
                        SetException("error.cannotFoundSurvey");
                        return false;
                    }
                }
                else
                {
                    // A name lookup stores the id of the matched survey, so a name like "Brand
                    // tracker" becomes that survey's numeric id.
                    SyvonixVistaCmn.Survey.ISurvey survey = SyvonixVistaCmn.Survey.SurveyFactory.GetSurveyByName(_context, surveyIdOrName);
                    if (!ValidateSurvey(survey))
                    {
                        return false;
                    }
                    surveyId = survey.Id;
                }
                _context.User.DefaultSurveyId = surveyId;
            }
            // The language must resolve through LanguageFactory.Find. Only its Id is stored on the
            // user.
            if (_request.Contains(ParamLanguage))
            {
                SyvonixVistaCmn.Core.ILanguage language = SyvonixVistaCmn.Core.LanguageFactory.Find(_context, _request[ParamLanguage].ToString());
                if (language == null)
                {
                    SetException("error.cannotFoundTheSpecifyLanguage");
                    return false;
                }
                _context.User.LanguageId = language.Id;
            }
            // The email must pass Converter.IsValidEmail. The UI preferences below are stored as
            // the raw string with no check.
            if (_request.Contains(ParamEmail))
            {
                string email = _request[ParamEmail].ToString();
                if (!SyvonixVistaCmn.Core.Converter.IsValidEmail(email))
                {
                    SetException("error.invalidEmailAddress");
                    return false;
                }
                _context.User.Email = email;
            }
            if (_request.Contains(ParamUIPreferences))
            {
                _context.User.UIPreferences = _request[ParamUIPreferences].ToString();
            }
            // This final save runs on every path that reaches it, including requests that changed
            // nothing.
            if (!_context.User.Save())
            {
                string message = "error.unhandleError";
                if (_context.User.LastException != null)
                {
                    message = _context.User.LastException.Message;
                }
                SetException(message);
                return false;
            }
            // On success the response body is the saved user's JSON.
            SetSuccessOutput(_context.User.ToJSON());
            return true;
        }

        /// <summary>
        /// Checks that a calculated-response script compiles in the context of a closed question,
        /// which is identified by shortcut or key. Nothing is saved, and success returns an empty
        /// output.
        /// </summary>
        private bool ExecuteValidateCalculatedResponse()
        {
            if (!_request.Contains(ParamQuestion))
            {
                SetException("error.expectedQuestionParam");
                return false;
            }
            string shortcutOrKey = _request[ParamQuestion].ToString();
            if (string.IsNullOrEmpty(shortcutOrKey))
            {
                SetException("error.expectedQuestionParam");
                return false;
            }
            SyvonixVistaCmn.Survey.IQuestion question = SyvonixVistaCmn.Survey.QuestionFactory.GetQuestionByShortcutOrKey(_context, shortcutOrKey);
            if (question == null)
            {
                SetException("error.cannotFoundQuestion");
                return false;
            }
            // Only closed questions are accepted. A question that exists but is not closed fails
            // with error.expectedClosedQuestion.
            if (!question.IsClosed())
            {
                SetException("error.expectedClosedQuestion");
                return false;
            }
            string script = string.Empty;
            // ParamScript takes precedence over ParamDefinition when both are sent. A missing or
            // empty script is rejected before compiling.
            if (_request.Contains(ParamScript))
            {
                script = _request[ParamScript].ToString();
            }
            else if (_request.Contains(ParamDefinition))
            {
                script = _request[ParamDefinition].ToString();
            }
            if (string.IsNullOrEmpty(script))
            {
                SetException("error.expectedDefinitionOrScript");
                return false;
            }
            // The compiler is created for the question's id, so the script is checked against that
            // question.
            IScriptCompiler compiler = ScriptCompilerFactory.GetCalculatedResponseCompiler(_context, question.Id);
            if (!compiler.Compile(script))
            {
                SyvonixVistaCmn.Exceptions.ISyvonixScriptCompilerException scriptEx = compiler.LastException;
                if (scriptEx != null)
                {
                    // Compile errors are returned as a JSON object string holding message, start
                    // and length, passed to SetException in place of an error key. The client can
                    // use start and length to mark the faulty span.
                    SyvonixVistaCmn.Core.JSONBuilder builder = new SyvonixVistaCmn.Core.JSONBuilder();
                    builder.OpenObject();
                    builder.Append("message", scriptEx.Message);
                    builder.Append("start", scriptEx.Start);
                    builder.Append("length", scriptEx.Length);
                    builder.CloseObject();
                    SetException(builder.ToString());
                }
                else
                {
                    SetException("error.unhandleError");
                }
                return false;
            }
            SetSuccessOutput(string.Empty);
            return true;
        }

        /// <summary>
        /// Works the same way as the calculated-response validation, minus the question lookup. The
        /// script is compiled with the cleanup-script compiler, and compile errors are reported as
        /// the same message/start/length JSON.
        /// </summary>
        private bool ExecuteValidateCleanupScript()
        {
            string script = string.Empty;
            if (_request.Contains(ParamScript))
            {
                script = _request[ParamScript].ToString();
            }
            else if (_request.Contains(ParamDefinition))
            {
                script = _request[ParamDefinition].ToString();
            }
            if (string.IsNullOrEmpty(script))
            {
                SetException("error.expectedDefinitionOrScript");
                return false;
            }
            IScriptCompiler compiler = ScriptCompilerFactory.GetCleanupScriptCompiler(_context);
            if (!compiler.Compile(script))
            {
                SyvonixVistaCmn.Exceptions.ISyvonixScriptCompilerException scriptEx = compiler.LastException;
                if (scriptEx != null)
                {
                    SyvonixVistaCmn.Core.JSONBuilder builder = new SyvonixVistaCmn.Core.JSONBuilder();
                    builder.OpenObject();
                    builder.Append("message", scriptEx.Message);
                    builder.Append("start", scriptEx.Start);
                    builder.Append("length", scriptEx.Length);
                    builder.CloseObject();
                    SetException(builder.ToString());
                }
                else
                {
                    SetException("error.unhandleError");
                }
                return false;
            }
            SetSuccessOutput(string.Empty);
            return true;
        }

        /// <summary>
        /// Compiles a script after uglifying it, and on failure maps the error position back onto
        /// the caller's original text. Callers read either Result or Exception from the returned
        /// object. questionId is passed to the default compiler. responseIndex, when it is not -1,
        /// is added to the error JSON under ParamIndex so a caller can tell which response failed.
        /// </summary>
        private ValidateScriptResult ValidateScript(string script, int questionId = 0, int responseIndex = -1)
        {
            ValidateScriptResult calcScriptResult = new ValidateScriptResult();
            string inputScript = script;
            // The uglified form is what gets compiled, so the compiler's error positions refer to
            // it and not to the input.
            calcScriptResult.Uglified = _syvonixScriptAdaptor.Uglify(inputScript);
            IScriptCompiler compiler = ScriptCompilerFactory.GetDefaultSyvonixScriptCompiler(_context, questionId, true);
            if (compiler.Compile(calcScriptResult.Uglified))
            {
                calcScriptResult.Result = compiler.Result;
            }
            else
            {
                // The compiler's Start is shifted back by one and clamped at zero to give an index
                // into the uglified string.
                int start = compiler.LastException.Start - 1;
                if (start < 0)
                {
                    start = 0;
                }
                int length = compiler.LastException.Length;
                // The length is cut so the span ends at the uglified string's end. For example,
                // with an uglified length of 20, Start 18 and Length 5, start becomes 17, and
                // since 17 + 5 = 22 exceeds 20 the length becomes 3.
                if (start + length > calcScriptResult.Uglified.Length)
                {
                    length = calcScriptResult.Uglified.Length - start;
                }
                // The failing fragment is beautified and then searched for in the original input
                // by ordinal comparison. This turns the uglified-string span into a position the
                // user can see.
                string subRequest = _syvonixScriptAdaptor.Beautify(calcScriptResult.Uglified.Substring(start, length));
                // If the beautified fragment is not found word for word in the input, the reported
                // start falls back to 0.
                start = inputScript.IndexOf(subRequest, StringComparison.Ordinal);
                if (start < 0)
                {
                    start = 0;
                }
                // The reported length is the beautified fragment's length, which may differ from
                // the compiler's original span.
                length = subRequest.Length;
                SyvonixVistaCmn.Core.JSONBuilder builder = new SyvonixVistaCmn.Core.JSONBuilder();
                builder.OpenObject();
                if (responseIndex != -1)
                {
                    builder.Append(ParamIndex, responseIndex);
                }
                builder.Append("message", compiler.LastException.Message);
                builder.Append("start", start);
                builder.Append("length", length);
                builder.CloseObject();
                calcScriptResult.Exception = builder;
            }
            return calcScriptResult;
        }

        /// <summary>
        /// Validates a general script and returns the compiler's result as text. ParamScript wins
        /// over ParamDefinition. Unlike the two other validators, an absent script reaches
        /// ValidateScript as an empty string instead of being rejected here.
        /// </summary>
        private bool ExecuteValidateScript()
        {
            string script = string.Empty;
            if (_request.Contains(ParamScript))
            {
                script = _request[ParamScript].ToString();
            }
            else if (_request.Contains(ParamDefinition))
            {
                script = _request[ParamDefinition].ToString();
            }

            // No question id or response index is given, so the error JSON carries only message,
            // start and length.
            ValidateScriptResult result = ValidateScript(script);
            if (result.Exception != null)
            {
                SetException(result.Exception.ToString());
                return false;
            }
            SetSuccessOutput(result.Result.ToString());
            return true;
        }

        /// <summary>
        /// Returns all weightings as JSON. The caller's authorization must exist and grant access
        /// to the "weightings" item under "properties".
        /// </summary>
        private bool ExecuteGetWeightings()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "weightings"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IWeightingCollection collection = WeightingFactory.GetCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfWeightings");
                return false;
            }
            SetSuccessOutput(collection.ToJSON());
            return true;
        }

        /// <summary>
        /// Lists saved cross-tab settings. The caller needs any permission on "xTabSettings" other
        /// than None. The collection is serialized with the options from GetJsonXTabSettings.
        /// </summary>
        private bool ExecuteGetXTabSettings()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("xTabSettings") == SyvonixVistaCmn.User.Right.Permission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IXTabSettingsCollection collection = XTabSettingsFactory.GetCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfXTabSettings");
                return false;
            }
            SetSuccessOutput(collection.ToJSON(GetJsonXTabSettings()));
            return true;
        }

        /// <summary>
        /// Creates or updates a saved cross-tab settings record from the request and returns it as
        /// JSON. The same permission is required as for listing. An id is optional: when it is
        /// missing or 0, a new record is created, and when it is any other number, that record must
        /// exist.
        /// </summary>
        private bool ExecuteSaveXTabSettings()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("xTabSettings") == SyvonixVistaCmn.User.Right.Permission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            // A non-numeric id is rejected. The id "0" goes down the same path as an absent id.
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string sId = _request[ParamId].ToString();
                if (SyvonixVistaCmn.Core.MathUsefull.IsNumber(sId))
                {
                    id = SyvonixVistaCmn.Core.Converter.ToInt(sId);
                }
                else
                {
                    SetException("error.invalidXTabSettingsId");
                    return false;
                }
            }
            IXTabSettings settings;
            if (id != 0)
            {
                settings = XTabSettingsFactory.GetSettings(_context, id);
                if (settings == null)
                {
                    SetException("error.cannotFoundSpecifyXTabSettings");
                    return false;
                }
            }
            else
            {
                settings = XTabSettingsFactory.GetSettings(_context);
            }
            // ApplyTo is reset to Any on every save, whatever value the record held before.
            settings.ApplyTo = XTabSettings.eApplyTo.Any;
            if (_request.Contains(ParamName))
            {
                settings.Name = _request[ParamName].ToString();
            }
            // With the flag true and a current survey, the record is tied to that survey's id. In
            // every other case SurveyId becomes 0.
            if (_request.Contains(ParamCurrentSurveyOnly))
            {
                bool currentSurveyOnly = JSONItemConvertToBool(_request[ParamCurrentSurveyOnly]);
                if (_context.Survey != null)
                {
                    settings.SurveyId = currentSurveyOnly ? _context.Survey.Id : 0;
                }
                else
                {
                    settings.SurveyId = 0;
                }
            }
            // ParamDefinition takes precedence over ParamSettings. Whichever is used must be a
            // hash, which is copied onto the settings field by field. Any other shape fails with
            // error.invalidXTabSettingsDefinition.
            if (_request.Contains(ParamDefinition) || _request.Contains(ParamSettings))
            {
                object definitions = null;
                if (_request.Contains(ParamDefinition))
                {
                    definitions = _request[ParamDefinition];
                }
                else if (_request.Contains(ParamSettings))
                {
                    definitions = _request[ParamSettings];
                }
                if (definitions != null)
                {
                    if (IsHash(definitions))
                    {
                        JSONItemToXTabSettingsDefinition(settings, (Hashtable)definitions);
                    }
                    else
                    {
                        SetException("error.invalidXTabSettingsDefinition");
                        return false;
                    }
                }
            }
            // Calculations are read only when the parameter is an array. A null conversion leaves
            // the record's current calculations in place.
            if (_request.Contains(ParamCalculations) && _request.IsArray(ParamCalculations))
            {
                SyvonixVistaCmn.Survey.UserData.ICalculationCollection calculations = JSONItemToCalculations(_request[ParamCalculations], SyvonixVistaCmn.Survey.UserData.eCalculationDisplayType.Only, null);
                if (calculations != null)
                {
                    settings.Calculations = calculations;
                }
            }
            // On a failed save the message from the record's LastException is returned.
            if (settings.Save())
            {
                SetSuccessOutput(settings.ToJSON(GetJsonXTabSettings()));
                return true;
            }
            SetException(settings.LastException.Message);
            return false;
        }

        /// <summary>
        /// Deletes a saved cross-tab settings record after the same permission and id checks as
        /// saving. The deleted record's JSON is returned on success.
        /// </summary>
        private bool ExecuteDeleteXTabSettings()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("xTabSettings") == SyvonixVistaCmn.User.Right.Permission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string sId = _request[ParamId].ToString();
                if (SyvonixVistaCmn.Core.MathUsefull.IsNumber(sId))
                {
                    id = SyvonixVistaCmn.Core.Converter.ToInt(sId);
                }
                else
                {
                    SetException("error.invalidXTabSettingsId");
                    return false;
                }
            }
            IXTabSettings settings;
            // With no id or id 0, Delete is called on the settings object that
            // GetSettings(_context) returns without an id.
            if (id != 0)
            {
                settings = XTabSettingsFactory.GetSettings(_context, id);
                if (settings == null)
                {
                    SetException("error.cannotFoundSpecifyXTabSettings");
                    return false;
                }
            }
            else
            {
                settings = XTabSettingsFactory.GetSettings(_context);
            }
            if (settings.Delete())
            {
                SetSuccessOutput(settings.ToJSON(GetJsonXTabSettings()));
                return true;
            }
            SetException(settings.LastException.Message);
            return false;
        }

        /// <summary>
        /// Creates the activity event that logs this action, with the request serialized as JSON.
        /// Requests carrying ParamTimer are not logged.
        /// </summary>
        private void InitActivityEvent()
        {
            if (_request.Contains(ParamTimer))
            {
                return;
            }
            // When a transaction event exists, the new event is created from it, which ties single
            // actions to their transaction.
            if (_transactionActivityEvent == null)
            {
                _activityEvent = SyvonixVistaCmn.Activity.ActivityFactory.CreateNewActivityEvent(_context, "SyvonixVistaAjax", _queryType, _request.ToJSON());
            }
            else
            {
                _activityEvent = SyvonixVistaCmn.Activity.ActivityFactory.CreateNewActivityEvent(_context, _transactionActivityEvent, "SyvonixVistaAjax", _queryType, _request.ToJSON());
            }
        }

        /// <summary>
        /// Creates the parent activity event used by InitActivityEvent. The ParamTimer exclusion is
        /// the same as there.
        /// </summary>
        private void InitNewTransactionActivityEvent()
        {
            if (_request.Contains(ParamTimer))
            {
                return;
            }
            _transactionActivityEvent = SyvonixVistaCmn.Activity.ActivityFactory.CreateNewActivityEvent(_context, "SyvonixVistaAjax", _queryType, _request.ToJSON());
        }

        /// <summary>
        /// Public entry point. When BeforeExecute returns ReturnTrue or ReturnFalse, the request is
        /// already finished, and Execute returns before AfterExecute runs, so
        /// DestroySyvonixVistaCtrl is called only after DoExecute.
        /// </summary>
        public bool Execute()
        {
            switch (BeforeExecute())
            {
                case ExecutionState.ReturnTrue:
                    return true;
                case ExecutionState.ReturnFalse:
                    return false;
            }
            bool result = DoExecute();
            AfterExecute();
            return result;
        }

        /// <summary>
        /// The order of the checks sets which actions need what. loadLocale runs before domain
        /// validation. getEncAl runs after the domain check but before authentication. logout skips
        /// authentication. login clears both tokens instead of authenticating. Every other action
        /// needs InitAuthentication to succeed.
        /// </summary>
        private ExecutionState BeforeExecute()
        {
            if (_request.Contains(ParamAction) && _request[ParamAction].ToString() == "loadLocale")
            {
                ExecuteLoadLocale();
                return ExecutionState.ReturnTrue;
            }
            if (!ValidateDomain())
            {
                return ExecutionState.ReturnFalse;
            }
            if (_request.Contains(ParamAction) && _request[ParamAction].ToString() == "getEncAl")
            {
                if (!ExecuteEncryptionAlgorithm())
                {
                    return ExecutionState.ReturnFalse;
                }
                return ExecutionState.ReturnTrue;
            }
            // When no action parameter is present, _queryType keeps the value it already had.
            if (_request.Contains(ParamAction))
            {
                _queryType = _request[ParamAction].ToString();
            }
            if (_queryType == "logout")
            {
                if (!ExecuteLogout())
                {
                    return ExecutionState.ReturnFalse;
                }
                return ExecutionState.ReturnTrue;
            }
            if (_queryType == ParamLogin)
            {
                _authenticityToken = string.Empty;
                _explicitAuthenticityToken = string.Empty;
            }
            else
            {
                if (!InitAuthentication())
                {
                    return ExecutionState.ReturnFalse;
                }
            }
            return ExecutionState.Continue;
        }

        /// <summary>
        /// "doTransaction" runs the transaction path. Any other query type is handled as a single
        /// action.
        /// </summary>
        private bool DoExecute()
        {
            if (_queryType != "doTransaction")
            {
                return ExecuteAction();
            }
            return ExecuteTransaction();
        }

        /// <summary>
        /// Runs only after DoExecute, so the control is released only for requests that reached
        /// DoExecute.
        /// </summary>
        private void AfterExecute()
        {
            _context.DestroySyvonixVistaCtrl();
        }

        /// <summary>
        /// The steps run in order: activity logging, survey loading, format parsing, a cache
        /// attempt, then login or dispatch by authentication type. A cache hit returns true before
        /// any handler runs.
        /// </summary>
        private bool ExecuteAction()
        {
            InitActivityEvent();
            if (!InitSurvey())
            {
                return false;
            }
            if (_activityEvent != null)
            {
                _activityEvent.UpdateSurvey();
            }

            // A hash format sets the table and chart formats separately from its "table" key and
            // its ParamChart key. A plain value like "PNG" sets both to "png".
            if (_request.Contains(ParamFormat))
            {
                if (_request.IsHash(ParamFormat))
                {
                    Hashtable formats = (Hashtable)_request[ParamFormat];
                    if (formats.ContainsKey("table"))
                    {
                        _tableFormat = formats["table"].ToString().ToLower();
                    }
                    if (formats.ContainsKey(ParamChart))
                    {
                        _chartFormat = formats[ParamChart].ToString().ToLower();
                    }
                }
                else
                {
                    _tableFormat = _request[ParamFormat].ToString().ToLower();
                    _chartFormat = _tableFormat;
                }
            }
            if (ExecuteFromCache())
            {
                return true;
            }
            // Login is handled before the authentication switch, so it works without any
            // established authentication.
            if (_queryType == ParamLogin)
            {
                return ExecuteLogin();
            }
            switch (_context.Authentication)
            {
                case SyvonixVistaCmn.Core.AuthenticationType.AuthenticityToken:
                    return ExecuteActionByAuthenticityToken();
                case SyvonixVistaCmn.Core.AuthenticationType.ExplicitToken:
                    return ExecuteActionByExplicitToken();
                case SyvonixVistaCmn.Core.AuthenticationType.PortfolioLink:
                    return ExecuteActionByPortfolioLink();
                case SyvonixVistaCmn.Core.AuthenticationType.PortfolioToken:
                    return ExecuteActionByPortfolioToken();
                case SyvonixVistaCmn.Core.AuthenticationType.PortfolioItemToken:
                    return ExecuteActionByPortfolioItemToken();
                // Any other authentication type fails with error.requireLogin, and
                // _authenticityToken is set to "requireLogin".
                default:
                    _authenticityToken = "requireLogin";
                    _explicitAuthenticityToken = string.Empty;
                    SetException("error.requireLogin");
                    return false;
            }
        }

        /// <summary>
        /// Explicit-token sessions get the widest whitelist, covering every read, save, delete and
        /// validation action. An unknown action name fails with error.undefinedTypeOfQuery, not
        /// unauthorizedQuery.
        /// </summary>
        private bool ExecuteActionByExplicitToken()
        {
            switch (_queryType)
            {
                case ParamLogin: return ExecuteLogin();
                case "logout": return ExecuteLogout();
                case "display": return ExecuteDisplay();
                case "getSurveys": return ExecuteGetSurveys();
                case "getSurveyStatus": return ExecuteGetSurveyStatus();
                case "getSurveySettings": return ExecuteGetSurveySettings();
                case "saveSurveySettings": return ExecuteSaveSurveySettings();
                case "getProfiles": return ExecuteGetProfiles();
                case "saveProfile": return ExecuteSaveProfile();
                case "deleteProfile": return ExecuteDeleteProfile();
                case "getQuestions": return ExecuteGetQuestions();
                case "getResponses": return ExecuteGetResponses();
                case "getSubPopulation": return ExecuteGetSubPopulation();
                case "getSubPopulations": return ExecuteGetSubPopulations();
                case "saveSubPopulation": return ExecuteSaveSubPopulation();
                case "deleteSubPopulation": return ExecuteDeleteSubPopulation();
                case "getWaves": return ExecuteGetWaves();
                case "getUniverses": return ExecuteGetUniverses();
                case "getWeightings": return ExecuteGetWeightings();
                case "getLevels": return ExecuteGetLevels();
                case "getChartTemplates": return ExecuteGetChartTemplates();
                case "saveChartTemplate": return ExecuteSaveChartTemplate();
                case "deleteChartTemplate": return ExecuteDeleteChartTemplate();
                case "getTabStyles": return ExecuteGetTabStyles();
                case "saveTabStyle": return ExecuteSaveTabStyle();
                case "deleteTabStyle": return ExecuteDeleteTabStyle();
                case "getXTabSettings": return ExecuteGetXTabSettings();
                case "saveXTabSettings": return ExecuteSaveXTabSettings();
                case "deleteXTabSettings": return ExecuteDeleteXTabSettings();
                case "getPortfolio": return ExecuteGetPortfolio();
                case "getPortfolioToken": return ExecuteGetPortfolioToken();
                case "getPortfolios": return ExecuteGetPortfolios();
                case "savePortfolio": return ExecuteSavePortfolio();
                case "deletePortfolio": return ExecuteDeletePortfolio();
                case "getPortfolioLinks": return ExecuteGetPortfolioLinks();
                case "getPortfolioLink": return ExecuteGetPortfolioLink();
                case "savePortfolioLink": return ExecuteSavePortfolioLink();
                case "deletePortfolioLink": return ExecuteDeletePortfolioLink();
                case "getPortfolioLinkLayouts": return ExecuteGetPortfolioLinkLayouts();
                case "getPortfolioLinkThemes": return ExecuteGetPortfolioLinkThemes();
                case "savePortfolioLinkTheme": return ExecuteSavePortfolioLinkTheme();
                case "deletePortfolioLinkTheme": return ExecuteDeletePortfolioLinkTheme();
                case "getPortfolioItems": return ExecuteGetPortfolioItems();
                case "getPortfolioItem": return ExecuteGetPortfolioItem();
                case "savePortfolioItem": return ExecuteSavePortfolioItem();
                case "deletePortfolioItem": return ExecuteDeletePortfolioItem();
                case "movePortfolioItems": return ExecuteMovePortfolioItems();
                case "getCalculatedQuestions": return ExecuteGetCalculatedQuestions();
                case "saveCalculatedQuestion": return ExecuteSaveCalculatedQuestion();
                case "validateCalculatedQuestion": return ExecuteValidateCalculatedQuestion();
                case "deleteCalculatedQuestion": return ExecuteDeleteCalculatedQuestion();
                case "getCalculations": return ExecuteGetCalculations();
                case "validateCalculation": return ExecuteValidateCalculation();
                case "getInterviews": return ExecuteGetInterviews();
                case "search": return ExecuteSearch();
                case "getPages": return ExecuteGetPages();
                case "validateCalculatedResponse": return ExecuteValidateCalculatedResponse();
                case "validateScript": return ExecuteValidateScript();
                case "validateCleanupScript": return ExecuteValidateCleanupScript();
                case "getUserInfo": return ExecuteGetUserInfo();
                case "saveUserInfo": return ExecuteSaveUserInfo();
                case "getLanguages": return ExecuteGetLanguages();
                case "exportTo": return ExecuteExportTo();
                case "getSharings": return ExecuteGetSharings();
                case "saveSharing": return ExecuteSaveSharing();
                case "deleteSharing": return ExecuteDeleteSharing();
                case "getContacts": return ExecuteGetContacts();
                case "createIFrame": return ExecuteCreateIFrame();
                case "getResources": return ExecuteGetResources();
                case "saveResource": return ExecuteSaveResource();
                case "deleteResource": return ExecuteDeleteResource();
                case "getActivity": return ExecuteGetActivity();
                case "getActivityStats": return ExecuteGetActivityStats();
                case "getActivityFilters": return ExecuteGetActivityFilters();
            }
            SetException("error.undefinedTypeOfQuery");
            return false;
        }

        /// <summary>
        /// Authenticity-token sessions get read and validation actions only, with no save, delete
        /// or user-info calls. Any other action, including ones valid for explicit tokens, fails
        /// with error.unauthorizedQuery.
        /// </summary>
        private bool ExecuteActionByAuthenticityToken()
        {
            switch (_queryType)
            {
                case ParamLogin: return ExecuteLogin();
                case "logout": return ExecuteLogout();
                case "display": return ExecuteDisplay();
                case "getSurveys": return ExecuteGetSurveys();
                case "getSurveyStatus": return ExecuteGetSurveyStatus();
                case "getSurveySettings": return ExecuteGetSurveySettings();
                case "getProfiles": return ExecuteGetProfiles();
                case "getQuestions": return ExecuteGetQuestions();
                case "getResponses": return ExecuteGetResponses();
                case "getSubPopulation": return ExecuteGetSubPopulation();
                case "getSubPopulations": return ExecuteGetSubPopulations();
                case "getWaves": return ExecuteGetWaves();
                case "getUniverses": return ExecuteGetUniverses();
                case "getWeightings": return ExecuteGetWeightings();
                case "getLevels": return ExecuteGetLevels();
                case "getChartTemplates": return ExecuteGetChartTemplates();
                case "getTabStyles": return ExecuteGetTabStyles();
                case "getXTabSettings": return ExecuteGetXTabSettings();
                case "getPortfolio": return ExecuteGetPortfolio();
                case "getPortfolioToken": return ExecuteGetPortfolioToken();
                case "getPortfolios": return ExecuteGetPortfolios();
                case "getPortfolioItems": return ExecuteGetPortfolioItems();
                case "getPortfolioItem": return ExecuteGetPortfolioItem();
                case "getCalculatedQuestions": return ExecuteGetCalculatedQuestions();
                case "getCalculations": return ExecuteGetCalculations();
                case "validateCalculation": return ExecuteValidateCalculation();
                case "getInterviews": return ExecuteGetInterviews();
                case "search": return ExecuteSearch();
                case "getPages": return ExecuteGetPages();
                case "validateCalculatedResponse": return ExecuteValidateCalculatedResponse();
                case "validateScript": return ExecuteValidateScript();
                case "validateCleanupScript": return ExecuteValidateCleanupScript();
                case "getLanguages": return ExecuteGetLanguages();
                case "getResources": return ExecuteGetResources();
                case "exportTo": return ExecuteExportTo();
            }
            SetException("error.unauthorizedQuery");
            return false;
        }

        /// <summary>
        /// A portfolio link session may only read its link, pages and interviews, and export.
        /// </summary>
        private bool ExecuteActionByPortfolioLink()
        {
            switch (_queryType)
            {
                case ParamLogin: return ExecuteLogin();
                case "logout": return ExecuteLogout();
                case "getPortfolioLink": return ExecuteGetPortfolioLink();
                case "getPages": return ExecuteGetPages();
                case "getInterviews": return ExecuteGetInterviews();
                case "exportTo": return ExecuteExportTo();
            }
            SetException("error.unauthorizedQuery");
            return false;
        }

        /// <summary>
        /// A portfolio token session may only read the portfolio and its items, and export.
        /// </summary>
        private bool ExecuteActionByPortfolioToken()
        {
            switch (_queryType)
            {
                case ParamLogin: return ExecuteLogin();
                case "logout": return ExecuteLogout();
                case "getPortfolio": return ExecuteGetPortfolio();
                case "getPortfolioItems": return ExecuteGetPortfolioItems();
                case "exportTo": return ExecuteExportTo();
            }
            SetException("error.unauthorizedQuery");
            return false;
        }

        /// <summary>
        /// A portfolio item token session may display an item and read its pages and portfolio, and
        /// export.
        /// </summary>
        private bool ExecuteActionByPortfolioItemToken()
        {
            switch (_queryType)
            {
                case ParamLogin: return ExecuteLogin();
                case "logout": return ExecuteLogout();
                case "display": return ExecuteDisplay();
                case "getPages": return ExecuteGetPages();
                case "getPortfolio": return ExecuteGetPortfolio();
                case "exportTo": return ExecuteExportTo();
            }
            SetException("error.unauthorizedQuery");
            return false;
        }
    }
}
