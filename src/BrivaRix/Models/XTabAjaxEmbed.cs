/*
 * Serves a group of cross-tab Ajax actions: activity-log queries and statistics, portfolio link
 * themes, calculated questions, calculations, chart templates, and the display of one cross-tab
 * result page. Each Execute method reads its parameters from the shared _request and, for most
 * actions, checks _context.Authorization first. It then fetches or builds the entity through a
 * factory and ends in exactly one of SetSuccessOutput (usually carrying JSON) or SetException
 * (carrying an error key or a message), returning true or false to match. In save actions a
 * numeric id selects an existing entity, while an absent id or zero creates a new one. The save
 * and validate actions for calculated questions both go through BuildCalculatedQuestion, which
 * returns its failures instead of reporting them.
 */
using System;
using System.Collections;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Core;
using static SyvonixVistaCmn.DataAccessLayer.Schemas.Table;
using SyvonixVistaCmn.Exceptions;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        /// <summary>
        /// Maps each requested field name to a column on the activity definition, in request order.
        /// Names are lowercased with the invariant culture before the switch, so "ParentId" and
        /// "PARENTID" both match "parentid"; because of this, every case label must be lower case
        /// to be reachable. Several aliases lead to the same column: "user" and "user.name" both
        /// add "UserName", and "webserver" and "webserver.name" both add "WebServerName". Names
        /// that match no case add nothing and raise no error.
        /// </summary>
        private void AddActivityFields(IActivityRawDataDefinition definition, ArrayList fields)
        {
            foreach (object field in fields)
            {
                // Entries that are not strings, such as numbers or nested objects in the parsed
                // request array, are skipped without an error.
                if (IsString(field))
                {
                    switch (field.ToString().ToLowerInvariant())
                    {
                        case ParamId:
                            definition.AddField(ReportActivity.Id);
                            break;
                        case "parentid":
                            definition.AddField(ReportActivity.ParentId);
                            break;
                        case "queryid":
                            definition.AddField(ReportActivity.QueryId);
                            break;
                        case "sessionid":
                            definition.AddField(ReportActivity.SessionId);
                            break;
                        case "source":
                            definition.AddField(ReportActivity.Source);
                            break;
                        case ParamAction:
                            definition.AddField(ReportActivity.Action);
                            break;
                        case "request":
                            definition.AddField(ReportActivity.Request);
                            break;
                        case "errorcode":
                            definition.AddField(ReportActivity.ErrorCode);
                            break;
                        case "responsemeta":
                            definition.AddField(ReportActivity.ResponseMeta);
                            break;
                        case "entitytype":
                            definition.AddField(ReportActivity.EntityType);
                            break;
                        case "entityid":
                            definition.AddField(ReportActivity.EntityId);
                            break;
                        case "servertimecreation":
                            definition.AddField(ReportActivity.ServerTimeCreation);
                            break;
                        case "clienttimecreation":
                            definition.AddField(ReportActivity.ClientTimeCreation);
                            break;
                        case "elapsedtimems":
                            definition.AddField(ReportActivity.ElapsedTimeMs);
                            break;
                        case "ajaxapiversion":
                            definition.AddField(ReportActivity.AjaxFrameworkVersion);
                            break;
                        case "serverapiversion":
                            definition.AddField(ReportActivity.ServerAPIVersion);
                            break;
                        case "clientappname":
                            definition.AddField(ReportActivity.ClientAppName);
                            break;
                        case "clientappversion":
                            definition.AddField(ReportActivity.ClientAppVersion);
                            break;
                        case "hostappname":
                            definition.AddField(ReportActivity.HostAppName);
                            break;
                        case "hostappversion":
                            definition.AddField(ReportActivity.HostAppVersion);
                            break;
                        case "urlreferrer":
                            definition.AddField(ReportActivity.UrlReferrer);
                            break;
                        case "ipaddress":
                            definition.AddField(ReportActivity.IPAddress);
                            break;
                        case "authcontext":
                            definition.AddField(ReportActivity.AuthContext);
                            break;
                        case "user":
                            // The user, survey, web server and AVS server names are added as the
                            // literal column names "UserName", "SurveyName", "WebServerName" and
                            // "AVSServerName". The matching ".id" and ".guid" forms add
                            // ReportActivity members instead.
                            definition.AddField("UserName");
                            break;
                        case "user.guid":
                            definition.AddField(ReportActivity.UserId);
                            break;
                        case "user.name":
                            definition.AddField("UserName");
                            break;
                        case ParamSurvey:
                            definition.AddField("SurveyName");
                            break;
                        case "survey.id":
                            definition.AddField(ReportActivity.SurveyId);
                            break;
                        case "survey.name":
                            definition.AddField("SurveyName");
                            break;
                        case "webserver":
                            definition.AddField("WebServerName");
                            break;
                        case "webserver.id":
                            definition.AddField(ReportActivity.WebServerId);
                            break;
                        case "webserver.name":
                            definition.AddField("WebServerName");
                            break;
                        case "avsserver":
                            definition.AddField("AVSServerName");
                            break;
                        case "avsserver.id":
                            definition.AddField(ReportActivity.AVSServerId);
                            break;
                        case "avsserver.name":
                            definition.AddField("AVSServerName");
                            break;
                        case "avslogid":
                            definition.AddField(ReportActivity.AVSLogId);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the activity-log definition shared by getActivity and the activity export. The
        /// fields parameter, when present, must be a list of field names; without it the
        /// definition keeps the fields the library gives by default.
        /// </summary>
        private IActivityRawDataDefinition GetActivityDefinition()
        {
            // A fields parameter that is present but not an array is rejected before the factory
            // is called, so a malformed request never builds a definition.
            if (_request.Contains(ParamFields) && !_request.IsArray(ParamFields))
            {
                SetException("error.invalidFieldsParam");
                return null;
            }
            // A null definition from the factory is reported only as the generic error key; the
            // caller sees null and stops.
            IActivityRawDataDefinition definition = ActivityFactory.GetRawDataDefinition(_context);
            if (definition == null)
            {
                SetException("error.unhandleError");
                return null;
            }
            if (_request.Contains(ParamFields))
            {
                // This cast relies on the IsArray check at the top of the method, which guarantees
                // the parameter is a list whenever it is present here.
                AddActivityFields(definition, (ArrayList)_request[ParamFields]);
            }
            return definition;
        }

        /// <summary>
        /// Takes no request parameters, so the statistics definition is whatever the factory
        /// returns for the current context. On null it sets the generic error and returns null, and
        /// callers then return false without setting a second error.
        /// </summary>
        private IActivityStatsDefinition GetActivityStatsDefinition()
        {
            IActivityStatsDefinition definition = ActivityFactory.GetStatsDefinition(_context);
            if (definition == null)
            {
                SetException("error.unhandleError");
                return null;
            }
            return definition;
        }

        /// <summary>
        /// Runs the activity-log query the activity export runs and answers its result as JSON.
        /// </summary>
        private bool ExecuteGetActivity()
        {
            // A null definition already has its error set inside GetActivityDefinition, so this
            // method only returns false.
            IActivityRawDataDefinition definition = GetActivityDefinition();
            if (definition == null)
            {
                return false;
            }
            IActivityRawData activityRawData = ActivityFactory.GetRawData(_context, definition);
            // When Execute fails, the library's own LastException message is sent if there is one;
            // otherwise the generic key is used.
            if (!activityRawData.Execute())
            {
                string msgError = "error.unhandleError";
                if (activityRawData.LastException != null)
                {
                    msgError = activityRawData.LastException.Message;
                }
                SetException(msgError);
                return false;
            }
            // A query that reports success but yields no Result is still answered as an error, so
            // the success output always holds a JSON result.
            if (activityRawData.Result == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            SetSuccessOutput(activityRawData.Result.ToJSON());
            return true;
        }

        /// <summary>
        /// Runs the activity statistics the activitystats export runs and answers them as JSON.
        /// </summary>
        private bool ExecuteGetActivityStats()
        {
            IActivityStatsDefinition definition = GetActivityStatsDefinition();
            if (definition == null)
            {
                return false;
            }
            // Follows the same sequence as ExecuteGetActivity: build the definition, execute,
            // prefer the LastException message on failure, and reject a null Result.
            IActivityStats activityStats = ActivityFactory.GetStats(_context, definition);
            if (!activityStats.Execute())
            {
                string msgError = "error.unhandleError";
                if (activityStats.LastException != null)
                {
                    msgError = activityStats.LastException.Message;
                }
                SetException(msgError);
                return false;
            }
            if (activityStats.Result == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            SetSuccessOutput(activityStats.Result.ToJSON());
            return true;
        }

        /// <summary>
        /// Answers the values the activity log can be filtered on, as the library lists them.
        /// </summary>
        private bool ExecuteGetActivityFilters()
        {
            // The filter list is serialized as the factory returns it; only a null return counts
            // as a failure here.
            IActivityFilters filters = ActivityFactory.GetFilters(_context);
            if (filters == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            SetSuccessOutput(filters.ToJSON());
            return true;
        }

        private bool ExecuteGetPortfolioLinkThemes()
        {
            // Both the "portfolioLinks" and "portfolios" permissions must be something other than
            // None, and a missing Authorization object is refused as well. The save and delete
            // theme actions repeat this exact check.
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None
                || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IPortfolioLinkThemeCollection collection = PortfolioFactory.GetThemes(_context);
            if (collection == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            SetSuccessOutput(collection.ToJSON());
            return true;
        }

        private bool ExecuteSavePortfolioLinkTheme()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None
                || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            // An absent id leaves zero, which creates a new theme. A numeric id such as "12" loads
            // theme 12. A non-numeric id such as "abc" is rejected with invalidThemeId before any
            // lookup.
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    SetException("error.invalidThemeId");
                    return false;
                }
            }

            IPortfolioLinkTheme theme;
            if (id != 0)
            {
                theme = PortfolioFactory.GetTheme(_context, id);
                if (theme == null)
                {
                    SetException("error.cannotFoundTheme");
                    return false;
                }
                // A theme returned with Id 0 is handled the same way as a null return, so only a
                // stored theme can be updated through a non-zero id.
                if (theme.Id == 0)
                {
                    SetException("error.cannotFoundTheme");
                    return false;
                }
            }
            else
            {
                theme = PortfolioFactory.GetTheme(_context);
            }
            // The name is changed only when the request sends one, so an update without a name
            // keeps the stored name.
            if (_request.Contains(ParamName))
                theme.Name = _request[ParamName].ToString();
            // The stylesheet arrives as an uploaded file under the ParamDefinition key. An upload
            // with an empty file name leaves the current definition untouched.
            if (_request.Files != null && _request.Files.Count > 0 && _request.Files[ParamDefinition] != null)
            {
                System.Web.HttpPostedFile file = _request.Files[ParamDefinition];
                if (file.FileName != "")
                {
                    // The extension test uses a case-sensitive EndsWith, so only names ending in
                    // lower-case ".css" pass.
                    if (!file.FileName.EndsWith(".css"))
                    {
                        SetException("error.invalidFileExtension");
                        return false;
                    }
                    // Unreadable or null file content is stored as an empty string instead of
                    // null.
                    theme.Definition = GetFileContent(file) ?? "";
                }
            }
            // On success, the saved theme, including its assigned id, is echoed back as JSON. On
            // failure, the message comes from the theme's LastException.
            if (theme.Save())
            {
                SetSuccessOutput(theme.ToJSON());
                return true;
            }
            SetException(theme.LastException.Message);
            return false;
        }

        private bool ExecuteDeletePortfolioLinkTheme()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None
                || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    SetException("error.invalidThemeId");
                    return false;
                }
            }
            // Delete needs a real id. An absent id and an explicit zero both end here with
            // cannotFoundTheme, while a non-numeric id has already been rejected with
            // invalidThemeId.
            if (id == 0)
            {
                SetException("error.cannotFoundTheme");
                return false;
            }

            IPortfolioLinkTheme theme = PortfolioFactory.GetTheme(_context, id);
            if (theme == null)
            {
                SetException("error.cannotFoundTheme");
                return false;
            }
            if (theme.Id == 0)
            {
                SetException("error.cannotFoundTheme");
                return false;
            }

            bool success = theme.Delete();
            if (success)
            {
                // The deleted theme's JSON is returned so the client can tell which entry was
                // removed.
                SetSuccessOutput(theme.ToJSON());
                return true;
            }
            SetException(theme.LastException.Message);
            return false;
        }

        private bool ExecuteGetCalculatedQuestions()
        {
            // Calculated-question actions are gated only by the "calculatedQuestions" permission
            // being other than None. The save and delete actions repeat this check.
            if (_context.Authorization == null || _context.Authorization.GetPermission("calculatedQuestions") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            ICalculatedQuestionCollection collection = CalculatedQuestionFactory.GetCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfCalculatedQuestions");
                return false;
            }
            // Verbosity follows the request through IsVerbose, while the save and delete actions
            // always serialize with verbose set to true.
            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, IsVerbose());
            SetSuccessOutput(collection.ToJSON(settings));
            return true;
        }

        /// <summary>
        /// Builds or updates a calculated question from the request without saving it, so the save
        /// and validate actions can share it. Failures travel through three separate channels:
        /// Exception for malformed requests and failed lookups, Errors and ErrorCount for script
        /// validation failures, and Results for one ValidateScriptResult per validated script, in
        /// order. Callers must check Exception first, since Question may be null or only partly
        /// updated.
        /// </summary>
        private CalculatedQuestionResult BuildCalculatedQuestion()
        {
            // Every field is initialized up front, so callers can read Results, Errors and
            // ErrorCount even after an early return.
            CalculatedQuestionResult result = new CalculatedQuestionResult();
            result.Question = null;
            result.Results = new ArrayList();
            result.Errors = new JSONBuilder();
            result.ErrorCount = 0;
            result.Exception = null;

            int id = 0;
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    result.Exception = new Exception("error.invalidCalculatedQuestionId");
                    return result;
                }
            }
            if (id != 0)
            {
                result.Question = CalculatedQuestionFactory.GetCalculatedQuestion(_context, id);
                if (result.Question == null)
                {
                    result.Exception = new Exception("error.cannotFoundSpecifyCalculatedQuestion");
                    return result;
                }
                // A question that belongs to another survey is reported with the same message as a
                // missing one, so other surveys' questions cannot be edited.
                if (result.Question.SurveyId != _context.Survey.Id)
                {
                    result.Exception = new Exception("error.cannotFoundSpecifyCalculatedQuestion");
                    return result;
                }
            }
            else
            {
                // An id of zero or no id creates a new question bound to the current survey.
                result.Question = CalculatedQuestionFactory.GetCalculatedQuestion(_context);
                result.Question.SurveyId = _context.Survey.Id;

            }
            result.Question.ApplyTo = 1;
            if (_request.Contains(ParamShortcut))
                result.Question.Name = _request[ParamShortcut].ToString();
            if (_request.Contains(ParamCaption))
                result.Question.LongCaption = _request[ParamCaption].ToString();
            if (_request.Contains(ParamLevel))
            {
                // Only a level that GetLevel resolves is applied; an unresolved level leaves
                // LevelId as it was and raises no error.
                ILoopLevel level = GetLevel();
                if (level != null)
                {
                    result.Question.LevelId = level.Id;
                }
            }
            // A script or definition makes the question Single. When both are present, ParamScript
            // wins. The value -1 is passed where the multiple-response path passes each response's
            // index.
            if (_request.Contains(ParamDefinition) || _request.Contains(ParamScript))
            {
                result.Question.Type = eCalculatedQuestionType.Single;
                string script = string.Empty;
                if (_request.Contains(ParamScript))
                    script = _request[ParamScript].ToString();
                else if (_request.Contains(ParamDefinition))
                    script = _request[ParamDefinition].ToString();
                ValidateScriptResult r = ValidateScript(script, result.Question.Id, -1);
                result.Results.Add(r);
                // In the single path, the first validation error stops the build, and the
                // question's Script keeps its previous value. The error goes into Errors, not
                // Exception, so the validate action can still report it.
                if (r.Exception != null)
                {
                    result.Errors.Append(r.Exception);
                    result.ErrorCount++;
                    return result;
                }
                // The stored script is the Uglified text returned by validation, not the raw
                // request text.
                result.Question.Script = r.Uglified;
            }
            else if (_request.Contains(ParamResponses))
            {
                // Responses are read only when neither a script nor a definition was sent, and
                // they must arrive as an array.
                if (!_request.IsArray(ParamResponses))
                {
                    result.Exception = new Exception("error.invalidResponseObject");
                    return result;
                }
                result.Question.Type = eCalculatedQuestionType.Multiple;
                // Existing responses are cleared, so the request's list replaces them entirely, in
                // request order.
                result.Question.Responses.Clear();
                ArrayList responses = (ArrayList)_request[ParamResponses];
                for (int i = 0; i < responses.Count; i++)
                {
                    if (IsHash(responses[i]))
                    {
                        Hashtable response = (Hashtable)responses[i];
                        string script = string.Empty;
                        // Each response must have a name and either a script or a definition. One
                        // malformed entry fails the whole build through Exception.
                        if (!response.ContainsKey(ParamName) || (!response.ContainsKey(ParamDefinition) && !response.ContainsKey(ParamScript)))
                        {
                            result.Exception = new Exception("error.invalidResponseObject");
                            return result;
                        }
                        string name = response[ParamName].ToString();
                        if (response.ContainsKey(ParamScript))
                            script = response[ParamScript].ToString();
                        else if (response.ContainsKey(ParamDefinition))
                            script = response[ParamDefinition].ToString();

                        ValidateScriptResult r = ValidateScript(script, result.Question.Id, i);
                        result.Results.Add(r);
                        // Unlike the single path, a failed script does not stop the loop. Every
                        // response is validated, counted and added. For example, with three
                        // responses where only the second is invalid, Results holds 3 entries,
                        // ErrorCount is 1, and Responses holds 3.
                        if (r.Exception != null)
                        {
                            result.Errors.Append(r.Exception);
                            result.ErrorCount++;
                        }
                        result.Question.Responses.Add(CalculatedQuestionFactory.GetResponse(_context, name, r.Uglified));
                    }
                    else
                    {
                        result.Exception = new Exception("error.invalidResponseObject");
                        return result;
                    }
                }
            }
            // If no script, definition or responses were sent, Type and Responses stay as they
            // were, and only the name, caption, level and ApplyTo change.
            return result;
        }

        private bool ExecuteSaveCalculatedQuestion()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("calculatedQuestions") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }

            // Request and lookup failures are checked first, then a null question, and only then
            // script errors, so a script error is never reported for a question that was not
            // found.
            CalculatedQuestionResult result = BuildCalculatedQuestion();
            if (result.Exception != null)
            {
                SetException(result.Exception.Message);
                return false;
            }
            if (result.Question == null)
            {
                SetException("error.cannotFoundSpecifyCalculatedQuestion");
                return false;
            }
            if (result.ErrorCount > 0)
            {
                // Any script error blocks the save. The Errors builder's text, holding the
                // collected exceptions, becomes the error output.
                SetException(result.Errors.ToString());
                return false;
            }

            bool success = result.Question.Save();
            if(success)
            {
                // The saved question is always serialized verbosely, whatever the request's
                // verbosity.
                SetSuccessOutput(result.Question.ToJSON(new JSONQuestionSettings(_syvonixScriptAdaptor, true)));
                return true;
            }
            SetException(result.Question.LastException.Message);
            return false;
        }

        /// <summary>
        /// Runs the same build as the save action but never saves. Script errors do not make this
        /// action fail: they are counted and listed in the success output.
        /// </summary>
        private bool ExecuteValidateCalculatedQuestion()
        {
            CalculatedQuestionResult result = BuildCalculatedQuestion();
            if (result.Exception != null)
            {
                SetException(result.Exception.Message);
                return false;
            }
            if (result.Question == null)
            {
                SetException("error.cannotFoundSpecifyCalculatedQuestion");
                return false;
            }

            // The output has the form {"errors": n, "results": [...]}. Each entry is either the
            // validation exception, or an object {index, result} for a script that passed. For two
            // responses where only the second fails, errors is 1 and results holds {index:0,
            // result:...} followed by the second response's exception.
            JSONBuilder builder = new JSONBuilder();
            builder.OpenObject();
            builder.Append("errors", result.ErrorCount);
            {
                JSONBuilder builderResults = new JSONBuilder();
                for (int i = 0; i < result.Results.Count; i++)
                {
                    object entry = result.Results[i];
                    if (entry != null)
                    {
                        ValidateScriptResult r = (ValidateScriptResult)entry;
                        if (r.Exception != null)
                        {
                            builderResults.Append(r.Exception);
                        }
                        else
                        {
                            JSONBuilder resultBuilder = new JSONBuilder();
                            resultBuilder.OpenObject();
                            // The index is the position in Results, which matches the response
                            // index in the multiple path and is 0 for a single script.
                            resultBuilder.Append("index", i);
                            resultBuilder.Append("result", r.Result);
                            resultBuilder.CloseObject();
                            builderResults.Append(resultBuilder);
                        }
                    }
                }
                builder.Append("results", builderResults);
            }
            builder.CloseObject();
            SetSuccessOutput(builder.ToString());
            return true;
        }

        private bool ExecuteDeleteCalculatedQuestion()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("calculatedQuestions") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            // An id that is present but non-numeric is rejected; otherwise an id selects the
            // question to delete.
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    SetException("error.invalidCalculatedQuestionId");
                    return false;
                }
            }
            ICalculatedQuestion question;
            if (id != 0)
            {
                question = CalculatedQuestionFactory.GetCalculatedQuestion(_context, id);
                if (question == null)
                {
                    SetException("error.cannotFoundSpecifyCalculatedQuestion");
                    return false;
                }
                // As in BuildCalculatedQuestion, a question from another survey is reported as not
                // found.
                if (question.SurveyId != _context.Survey.Id)
                {
                    SetException("error.cannotFoundSpecifyCalculatedQuestion");
                    return false;
                }
            }
            else
            {
                question = CalculatedQuestionFactory.GetCalculatedQuestion(_context);
                question.SurveyId = _context.Survey.Id;

            }
            bool success = question.Delete();
            if (success)
            {
                // On success, the deleted question is returned as verbose JSON.
                SetSuccessOutput(question.ToJSON(new JSONQuestionSettings(_syvonixScriptAdaptor, true)));
                return true;
            }
            SetException(question.LastException.Message);
            return false;
        }

        private bool ExecuteGetCalculations()
        {
            eCalculationCollectionType type = eCalculationCollectionType.Custom;
            bool isStandard = false;
            // Any ParamToBuild value makes the request "standard". "total" and "sort"
            // (case-insensitive) choose those collection types; any other value keeps Custom but
            // still takes the standard path.
            if (_request.Contains(ParamToBuild))
            {
                isStandard = true;
                string standard = _request[ParamToBuild].ToString().ToLowerInvariant();
                if (standard == "total")
                {
                    type = eCalculationCollectionType.Total;
                }
                else if (standard == "sort")
                {
                    type = eCalculationCollectionType.Sort;
                }
            }

            // The properties/calculations access check is skipped only for the Sort type. For
            // example, toBuild="Sort" is lowercased to "sort" and needs no authorization.
            if (type != eCalculationCollectionType.Sort)
            {
                if (_context.Authorization == null
                    || !_context.Authorization.IsAccessible("properties", ParamCalculations))
                {
                    SetException("error.unauthorizedQuery");
                    return false;
                }
            }
            JSONCalculationSettings settings = new JSONCalculationSettings(eJSONCalculationDimension.Standard, false) { Verbose = IsVerbose(), Adaptor = _syvonixScriptAdaptor };
            {
                // Only the exact, case-sensitive values "flat" and "cross" change the dimension;
                // anything else leaves it at Standard.
                string shape = (!_request.Contains(ParamDimension)) ? string.Empty : _request[ParamDimension].ToString();
                if (shape == "flat")
                    settings.Dimension = eJSONCalculationDimension.Flat;
                if (shape == "cross")
                    settings.Dimension = eJSONCalculationDimension.Cross;
            }
            ICalculationCollection collection = null;
            // A non-standard request first uses the calculations of the current cross-tab
            // settings, and falls back to the default collection when those are missing.
            if (!isStandard)
            {
                IXTabSettings xTabSettings = GetXTabSettings();
                if (xTabSettings != null)
                {
                    collection = xTabSettings.Calculations;
                }
            }
            if (collection == null)
            {
                if (isStandard)
                {
                    // Standard collections are always serialized verbosely, overriding the
                    // request's verbosity.
                    settings.Verbose = true;
                    collection = CalculationFactory.GetStandardCollection(_context, type);
                }
                else
                    collection = CalculationFactory.GetDefaultCollection(_context);
            }
            if (collection == null)
            {
                SetException("error.cannotFoundListOfCalculations");
                return false;
            }
            SetSuccessOutput(collection.ToJSON(settings));
            return true;
        }

        private bool ExecuteValidateCalculation()
        {
            // Both the calculations and index parameters are required. The index must be numeric,
            // not negative, and below the count of the parsed collection. For example, with 3
            // calculations, index 3 is rejected with invalidIndexParam.
            if (!_request.Contains(ParamCalculations))
            {
                SetException("error.expectedCalculationsParam");
                return false;
            }
            if (!_request.Contains(ParamIndex))
            {
                SetException("error.expectedIndexParam");
                return false;
            }
            if (!MathUsefull.IsNumber(_request[ParamIndex].ToString()))
            {
                SetException("error.invalidIndexParam");
                return false;
            }
            int index = Converter.ToInt(_request[ParamIndex].ToString());
            if (index < 0)
            {
                SetException("error.invalidIndexParam");
                return false;
            }

            // The calculations are parsed from the request with the SortTotalList display type. A
            // null result and an empty result are both reported as an invalid calculations
            // parameter.
            ICalculationCollection calculations = GetXTabCalculations(eCalculationDisplayType.SortTotalList, null);
            if (calculations == null)
            {
                SetException("error.invalidCalculationsParam");
                return false;
            }
            if (calculations.Count == 0)
            {
                SetException("error.invalidCalculationsParam");
                return false;
            }
            if (index >= calculations.Count)
            {
                SetException("error.invalidIndexParam");
                return false;
            }

            ICalculation calculation = calculations[index];

            // Only the exact value "baseScript" selects the base script; any other type value, or
            // none, checks the main script.
            bool testBaseScript = _request.Contains(ParamType) && _request[ParamType].ToString() == "baseScript";
            string script = testBaseScript ? calculation.BaseScript : calculation.Script;
            if (string.IsNullOrWhiteSpace(script))
            {
                SetException("error.scriptEmpty");
                return false;
            }

            // The compiler receives the whole collection together with the index of the
            // calculation being checked.
            IScriptCompiler compiler = ScriptCompilerFactory.GetCalculationCompiler(_context, calculations, index);
            if (!compiler.Compile(script))
            {
                ISyvonixScriptCompilerException e = compiler.LastException;
                if (e != null)
                {
                    // A compile error is sent as a JSON object with its message, start and length,
                    // so the client can point to the failing span of the script.
                    JSONBuilder builder = new JSONBuilder();
                    builder.OpenObject();
                    builder.Append("message", e.Message);
                    builder.Append("start", e.Start);
                    builder.Append("length", e.Length);
                    builder.CloseObject();
                    SetException(builder.ToString());
                }
                else
                    SetException("error.unhandleError");
                return false;
            }

            // Success carries an empty output; the true return is the only sign that the script
            // compiled.
            SetSuccessOutput(string.Empty);
            return true;
        }

        private bool ExecuteGetChartTemplates()
        {
            // Chart-template actions require the properties/chartTemplates access; the save and
            // delete actions repeat this check.
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "chartTemplates"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IChartTemplateCollection collection = ChartTemplateFactory.GetChartTemplateCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfChartTemplates");
                return false;
            }
            SetSuccessOutput(collection.ToJSON(IsVerbose()));
            return true;
        }

        private bool ExecuteSaveChartTemplate()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "chartTemplates"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    SetException("error.invalidChartTemplateId");
                    return false;
                }
            }
            IChartTemplate template;
            if (id != 0)
            {
                template = ChartTemplateFactory.GetChartTemplate(_context, id);
                // Deleted templates and templates with Id 0 are handled like missing ones, so a
                // deleted template cannot be edited by its id.
                if (template == null || template.Id == 0 || template.IsDeleted)
                {
                    SetException("error.cannotFoundSpecifyChartTemplate");
                    return false;
                }
            }
            else
            {
                template = ChartTemplateFactory.GetChartTemplate(_context);
            }
            template.ApplyTo = 1;
            if (_request.Contains(ParamName))
                template.Name = _request[ParamName].ToString();
            if (_request.Files != null && _request.Files.Count > 0 && _request.Files[ParamDefinition] != null)
            {
                System.Web.HttpPostedFile file = _request.Files[ParamDefinition];
                if (file.FileName != "")
                {
                    // The uploaded file must end in lower-case ".json" under the same
                    // case-sensitive test used for themes.
                    if (!file.FileName.EndsWith(".json"))
                    {
                        SetException("error.invalidFileExtension");
                        return false;
                    }
                    string definition = GetFileContent(file) ?? "";
                    // The definition is compacted with JSONFormatter.Uglify before it is stored;
                    // null content becomes an empty string first.
                    definition = JSONFormatter.Uglify(definition);
                    template.Definition = definition;
                }
            }
            if (template.Save())
            {
                SetSuccessOutput(template.ToJSON(true));
                return true;
            }
            SetException(template.LastException.Message);
            return false;
        }

        private bool ExecuteDeleteChartTemplate()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "chartTemplates"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string param = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(param))
                {
                    id = Converter.ToInt(param);
                }
                else
                {
                    SetException("error.invalidChartTemplateId");
                    return false;
                }
            }
            // As with themes, an absent id and an explicit zero both give
            // cannotFoundSpecifyChartTemplate.
            if (id == 0)
            {
                SetException("error.cannotFoundSpecifyChartTemplate");
                return false;
            }
            IChartTemplate template = ChartTemplateFactory.GetChartTemplate(_context, id);
            if (template == null || template.Id == 0 || template.IsDeleted)
            {
                SetException("error.cannotFoundSpecifyChartTemplate");
                return false;
            }
            bool success = template.Delete();
            if (success)
            {
                // The deleted template is returned as verbose JSON.
                SetSuccessOutput(template.ToJSON(true));
                return true;
            }
            SetException(template.LastException.Message);
            return false;
        }

        private bool ExecuteDisplay()
        {
            // The cross tab runs with no export settings. When it yields no pages collection, the
            // action returns false with no further output from this method.
            IXTabResultPageCollection collection = DoCrossTab((ExportSettings)null);
            if (collection == null)
            {
                return false;
            }
            int page = GetXTabPageIndex();
            // A page index beyond the last page falls back to the first page. For example, with 2
            // pages, a request for page 5 shows page 0.
            if (collection.Count <= page)
            {
                page = 0;
            }
            // Table pages are written in the table format, and every other page type in the chart
            // format.
            string format = collection[page].Type == eXTabResultType.Table ? _tableFormat : _chartFormat;
            WriteCrossTabSuccess(collection.Definition, collection[page], format);
            return true;
        }
    }
}
