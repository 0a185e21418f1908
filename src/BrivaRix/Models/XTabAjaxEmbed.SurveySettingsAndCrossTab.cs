/*
 * Handles the survey-settings and cross-tab requests of the AJAX embed endpoint. It saves the
 * user's survey settings and, optionally, their default sharings. It lists universes and waves,
 * resolves a portfolio item named in the request, and builds, adjusts and runs a cross-tab
 * definition. Request values are read from _request, where arrays arrive as ArrayList, objects as
 * Hashtable and numbers as double. Survey, user and authorization come from _context. Failures
 * call SetException with an error key and return false or null, and successes go through
 * SetSuccessOutput. DoCrossTab picks a definition builder by authentication type, can rewrite the
 * definition for Excel export, and then executes it.
 */
using System;
using System.Collections;
using System.Linq;
using SyvonixVistaCmn.Analysis.Kpi;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.MySql;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Extensions;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        /// <summary>
        /// Turns the ParamSharings array into the current user's default sharings for the current
        /// survey, then saves them in one call. Entries that are not hashtables, or that lack a
        /// type key, are skipped silently. Any entry with a bad permission, resharing value or type
        /// aborts the method before Save, so nothing from the request is saved. Returns false with
        /// the error already set.
        /// </summary>
        private bool SaveSharingContactsForSurveySettings()
        {
            if (!_request.Contains(ParamSharings))
            {
                SetException("error.expectedSharingsParameter");
                return false;
            }
            if (!IsArray(_request[ParamSharings]))
            {
                SetException("error.invalidSharingsParameter");
                return false;
            }

            IUserDefaultSharingCollection userSharings = UserSharingFactory.GetDefaultSharingCollection();
            ArrayList sharings = (ArrayList)_request[ParamSharings];
            IUserContactCollection userContacts = UserFactory.GetUserContactCollection(_context);
            foreach (object entry in sharings)
            {
                if (IsHash(entry))
                {
                    Hashtable sharing = (Hashtable)entry;
                    if (sharing.ContainsKey(ParamType))
                    {
                        // Permission defaults to 0 when it is absent or not numeric. The value is
                        // unboxed as a double, so this relies on numeric request values being
                        // stored as double. Only 0 to 3 inclusive is accepted. For example, 4
                        // fails here even if earlier entries in the array were valid.
                        int permissionValue = 0;
                        if (sharing.ContainsKey("permission") && IsNumber(sharing["permission"]))
                        {
                            permissionValue = Converter.ToInt((double)sharing["permission"]);
                            if (permissionValue < 0 || permissionValue > 3)
                            {
                                SetException("error.invalidPermissionParameter");
                                return false;
                            }
                        }
                        // Resharing is a 0 or 1 flag that defaults to 0. Any other number, such as
                        // 2, rejects the whole request.
                        int resharing = 0;
                        if (sharing.ContainsKey("resharing") && IsNumber(sharing["resharing"]))
                        {
                            resharing = Converter.ToInt((double)sharing["resharing"]);
                            if (resharing < 0 || resharing > 1)
                            {
                                SetException("error.invalidResharingParameter");
                                return false;
                            }
                        }
                        IUserDefaultSharing userSharing;
                        // The "all" type shares with the whole organization, written as entity
                        // type Organization with ContactId 0. It is refused unless the user's
                        // contact collection has SeeAll.
                        if (sharing[ParamType].ToString() == "all")
                        {
                            if (!userContacts.SeeAll)
                            {
                                SetException("error.notAllowedToShareWithEveryBody");
                                return false;
                            }
                            userSharing = UserSharingFactory.GetDefaultSharing();
                            userSharing.UserEntityType = UserEntityType.Organization;
                            userSharing.ContactId = 0;
                            userSharing.Permission = permissionValue;
                            userSharing.ResharingPermission = resharing;
                        }
                        else
                        {
                            // Every other type must name a contact by guid. The current user's own
                            // guid is skipped rather than rejected.
                            if (!sharing.ContainsKey("guid"))
                            {
                                SetException("error.invalidSharingsParameter");
                                return false;
                            }

                            // Sharing with the current user is not handled
                            if (sharing["guid"].ToString() == _context.User.GUID)
                            {
                                continue;
                            }

                            string type = sharing[ParamType].ToString();
                            if (!IsCorrectUserEntityTypeString(type))
                            {
                                SetException("error.invalidSharingsParameter");
                                return false;
                            }

                            // The contact is looked up among the user's own contacts. An unknown
                            // guid, or one that resolves to the current user by Id, is skipped
                            // silently instead of raising an error.
                            IUserEntity contact = userContacts.GetContact(
                                GetUserEntityTypeFromString(type),
                                sharing["guid"].ToString());
                            if (contact == null || (contact.Type == UserEntityType.User && contact.Id == _context.User.Id))
                            {
                                continue;
                            }
                            userSharing = UserSharingFactory.GetDefaultSharing();
                            userSharing.UserEntityType = contact.Type;
                            userSharing.ContactId = contact.Id;
                            userSharing.Permission = permissionValue;
                            userSharing.ResharingPermission = resharing;
                        }
                        // Entries are added as given, with no duplicate check, so the same contact
                        // listed twice is added twice.
                        userSharings.Add(userSharing);
                    }
                }
            }

            // Used only when Save fails without recording an exception of its own.
            string message = "error.unhandleError";
            // Save runs even when every entry was skipped and the collection is empty. Whether
            // that clears or keeps the existing sharings depends on Save.
            if (!userSharings.Save(_context.User, _context.Survey.Id))
            {
                if (userSharings.LastException != null)
                {
                    message = userSharings.LastException.Message;
                }
                SetException(message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies one dimension's total-response setting (row, column or edge) from the request
        /// into the settings object. A missing or non-hashtable entry leaves the setting untouched.
        /// A disabled request only clears Enable and keeps the stored Position and Response.
        /// </summary>
        void SetSurveySettingsTotalResponses(Hashtable totalResponses, string dimension, ITotalResponse totalResponse)
        {
            if (!totalResponses.ContainsKey(dimension) || !IsHash(totalResponses[dimension]))
            {
                return;
            }
            TotalResponse requested = GetTotalResponse((Hashtable)totalResponses[dimension]);
            if (!requested.Enable)
            {
                totalResponse.Enable = false;
                return;
            }

            totalResponse.Enable = true;
            totalResponse.Position = requested.Position;
            totalResponse.Response = requested.Response;
        }

        /// <summary>
        /// Applies each optional request parameter to the user's survey settings, saves them, then
        /// saves sharings if they were sent, and outputs the settings as JSON. Parameters are
        /// checked in a fixed order and the first invalid one returns false. Values already
        /// assigned stay in the in-memory settings object but are not saved by this call.
        /// </summary>
        bool ExecuteSaveSurveySettings()
        {
            if (_context.Survey == null)
            {
                SetException("error.cannotFoundSurvey");
                return false;
            }

            if (_context.SurveySettings == null)
            {
                SetException("error.cannotFoundSettingsForUserAndSurvey");
                return false;
            }

            // This is the object held by _context, so the assignments below change the context's
            // settings directly.
            ISurveySettings currentSettings = _context.SurveySettings.UserSettings;
            if (_request.Contains(ParamSettings))
            {
                IXTabSettings settings = GetXTabSettings();
                if (settings == null)
                {
                    SetException("error.cannotFoundSpecifyXTabSettings");
                    return false;
                }

                currentSettings.SettingsId = settings.Id;
            }

            // The language may be given as a numeric id or as an abbreviation. It must exist among
            // the survey's languages and also be visible. A missing language and a hidden one
            // return the same error.
            if (_request.Contains(ParamLanguage))
            {
                ISurveyLanguageCollection visibleLanguages = SurveyFactory.GetLanguages(_context);
                ISurveyLanguage lang;
                if (MathUsefull.IsNumber(_request[ParamLanguage]))
                {
                    int langId = Converter.ToInt(_request[ParamLanguage]);
                    lang = visibleLanguages.GetById(langId);
                }
                else
                {
                    string abbreviation = _request[ParamLanguage].ToString();
                    lang = visibleLanguages.GetByAbbreviation(abbreviation);
                }
                if (lang == null)
                {
                    SetException("error.cannotFoundSurveyLanguage");
                    return false;
                }
                if (!lang.Visible)
                {
                    SetException("error.cannotFoundSurveyLanguage");
                    return false;
                }
                currentSettings.LanguageId = lang.Id;
            }

            if (_request.Contains(ParamSubPopulation))
            {
                ISubPopulation subPopulation = GetSubPopulationForSurveySettings();
                if (subPopulation == null)
                {
                    SetException("error.cannotFoundSpecifySubPopulation");
                    return false;
                }
                currentSettings.SubPopulationId = subPopulation.Id;
            }

            if (_request.Contains(ParamUniverse))
            {
                IUniverse universe = GetUniverse();
                // A universe whose Id is -10000 or lower is refused even when the lookup finds it.
                if (universe == null || universe.Id <= -10000)
                {
                    SetException("error.cannotFoundSpecifyUniverse");
                    return false;
                }
                currentSettings.UniverseId = universe.Id;
            }
            if (_request.Contains(ParamWeighting))
            {
                IWeighting weighting = GetWeighting();
                if (weighting == null)
                {
                    SetException("error.cannotFoundSpecifyWeighting");
                    return false;
                }
                currentSettings.WeightingId = weighting.Id;
            }
            if (_request.Contains(ParamLevel))
            {
                ILoopLevel level = GetLevel();
                if (level == null)
                {
                    SetException("error.cannotFoundSpecifyLevel");
                    return false;
                }
                currentSettings.LevelId = level.Id;
            }

            if (_request.Contains(ParamTabStyle))
            {
                ITabStyle tabStyle = GetTabStyle();
                if (tabStyle == null)
                {
                    SetException("error.cannotFoundSpecifyTabStyle");
                    return false;
                }
                currentSettings.TabStyleId = tabStyle.Id;
            }
            if (_request.Contains(ParamChart))
            {
                IChartTemplate chart = GetChartTemplateForSurveySettings();
                if (chart == null)
                {
                    SetException("error.cannotFoundSpecifyChart");
                    return false;
                }
                currentSettings.ChartTemplateId = chart.Id;
            }

            // "shortcut" stores 1 and "caption" stores 0. Any other value is ignored without an
            // error, and the previous setting stays.
            if (_request.Contains(ParamCaptionInTree))
            {
                string captionInTree = _request[ParamCaptionInTree].ToString();
                switch (captionInTree)
                {
                    case ParamShortcut:
                        currentSettings.CaptionInTree = 1;
                        break;
                    case ParamCaption:
                        currentSettings.CaptionInTree = 0;
                        break;
                }
            }

            // Same mapping as the tree caption, but written to CaptionInProfile.
            if (_request.Contains(ParamCaptionInDimension))
            {
                switch (_request[ParamCaptionInDimension].ToString())
                {
                    case ParamShortcut:
                        currentSettings.CaptionInProfile = 1;
                        break;
                    case ParamCaption:
                        currentSettings.CaptionInProfile = 0;
                        break;
                }
            }

            // Total responses must be a hashtable keyed by rows, columns and edges. Each key is
            // optional and handled on its own.
            if (_request.Contains(ParamTotalResponses) && _request.IsHash(ParamTotalResponses))
            {
                Hashtable totalRes = (Hashtable)_request[ParamTotalResponses];
                SetSurveySettingsTotalResponses(totalRes, ParamRows, currentSettings.TotalResponses.Row);
                SetSurveySettingsTotalResponses(totalRes, ParamColumns, currentSettings.TotalResponses.Column);
                SetSurveySettingsTotalResponses(totalRes, ParamEdges, currentSettings.TotalResponses.Edge);
            }

            // Settings are saved before sharings. If the sharings then fail, the settings stay
            // saved, the call still returns false, and no settings JSON is output.
            bool result = currentSettings.Save();
            if (result && _request.Contains(ParamSharings))
            {
                result = SaveSharingContactsForSurveySettings();
                if (!result)
                {
                    // The sharing's own error is already set.
                    return false;
                }
            }

            if (result)
            {
                SetSuccessOutput(currentSettings.ToJSON(), false);
                return true;
            }

            // Reached only when the settings Save failed. Its own exception message is used when
            // there is one.
            string message = "error.unhandleError";
            if (currentSettings.LastException != null)
            {
                message = currentSettings.LastException.Message;
            }
            SetException(message);
            return false;
        }

        /// <summary>
        /// Returns the universe list as JSON, but only when the context has an authorization that
        /// grants "properties"/"universes".
        /// </summary>
        bool ExecuteGetUniverses()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "universes"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IUniverseCollection collection = UniverseFactory.GetCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfUniverses");
                return false;
            }

            SetSuccessOutput(collection.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Returns the wave list as JSON. The authorization check comes first, then the data source
        /// must be a SurfFile, then survey settings must exist.
        /// </summary>
        bool ExecuteGetWaves()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", ParamWaves))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            if (_context.Survey.DataSource.Type != eDataSourceType.SurfFile)
            {
                SetException("error.expectedSurfFile");
                return false;
            }
            if (_context.SurveySettings == null)
            {
                SetException("error.cannotFoundSettingsForUserAndSurvey");
                return false;
            }

            IWaveCollection collection = WaveFactory.GetCollection(_context);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfWaves");
                return false;
            }

            SetSuccessOutput(collection.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Finds a non-deleted item of the loaded portfolio from ParamPortfolioItem, for sessions
        /// opened by a portfolio link. The link must point at the same portfolio as _portfolio.
        /// </summary>
        IPortfolioItem GetPortfolioItemUsingPortfolioLink()
        {
            if (_context == null || _context.PortfolioLink == null || _portfolio == null || _context.PortfolioLink.PortfolioId != _portfolio.Id)
            {
                SetException("error.cannotFoundPortfolioItem");
                return null;
            }

            if (!_request.Contains(ParamPortfolioItem))
            {
                SetException("error.cannotFoundPortfolioItem");
                return null;
            }

            int portfolioItemId = 0;
            string portfolioItemName = "";
            // A numeric value is an item id and anything else is an item name. For example, "12"
            // matches Id 12, while "Sales Q1" matches by Name. "0" sets neither, so it matches
            // nothing and ends in the not-found error.
            if (MathUsefull.IsNumber(_request[ParamPortfolioItem].ToString()))
            {
                portfolioItemId = Converter.ToInt(_request[ParamPortfolioItem].ToString());
            }
            else
            {
                portfolioItemName = _request[ParamPortfolioItem].ToString();
            }

            IPortfolioItem item = null;
            // The first item in portfolio order that matches wins. If several share a name, the
            // earliest one is taken, even if it is deleted and a later match is not.
            foreach (IPortfolioItem candidate in _portfolio.Items)
            {
                if (
                    (portfolioItemId != 0 && candidate.Id == portfolioItemId) ||
                    (portfolioItemName != "" && candidate.Name == portfolioItemName)
                    )
                {
                    item = candidate;
                    break;
                }
            }

            if (item == null || item.IsDeleted)
            {
                SetException("error.cannotFoundPortfolioItem");
                return null;
            }
            return item;
        }


        /// <summary>
        /// Runs a prepared definition and returns its result pages. A null definition returns null
        /// without setting an error, because the builder that produced it has already set one. An
        /// execution failure or an empty page list also returns null, with an error set.
        /// </summary>
        IXTabResultPageCollection DoCrossTab(IXTabDefinition definition)
        {
            if (definition == null)
            {
                return null;
            }
            IXTab xtab = XTabFactory.GetXTab(_context, definition);
            if (!xtab.Execute())
            {
                SetException(xtab.LastException != null ? xtab.LastException.Message : "error.cannotExecuteCrossTab");
                return null;
            }

            if (xtab.Pages == null || xtab.Pages.Count == 0)
            {
                SetException("error.noResult");
                return null;
            }
            return xtab.Pages;
        }

        /// <summary>
        /// Builds the definition according to how the request was authenticated, then runs it. For
        /// Excel exports, the definition's merge options are overwritten first so that the output
        /// is flat.
        /// </summary>
        IXTabResultPageCollection DoCrossTab(ExportSettings exportSettings = null)
        {
            IXTabDefinition definition;
            switch (_context.Authentication)
            {
                case AuthenticationType.PortfolioLink:
                    definition = GetXTabDefinitionPortfolioLink();
                    break;
                case AuthenticationType.PortfolioItemToken:
                    definition = GetDefinitionPortfolioItemToken();
                    break;
                default:
                    definition = GetXTabDefinition(false);
                    break;
            }

            // Excel only: the top-left header gets the row token, and the left header joins the
            // tokens of the filled axes in the order edge, column, row with " x ". For example,
            // edge and row questions with no column questions give "??ER?? x ??R??".
            if (definition != null && exportSettings != null && exportSettings.Format == ExportSettings.eFormat.Excel)
            {
                definition.Settings.MergeOptions.Headers.TopLeft = "??R??";
                string left = "";
                if (definition.QuestionsInEdge.Count != 0)
                {
                    left = "??ER??";
                }
                if (definition.QuestionsInColumn.Count != 0)
                {
                    if (left.Length > 0)
                    {
                        left += " x ";
                    }
                    left += "??C??";
                }

                if (definition.QuestionsInRow.Count != 0)
                {
                    if (left.Length > 0)
                    {
                        left += " x ";
                    }
                    left += "??R??";
                }
                definition.Settings.MergeOptions.Headers.Headers.Left = left;
                definition.Settings.MergeOptions.Headers.Headers.Center = "";
                definition.Settings.MergeOptions.Headers.Headers.Right = "";

                // breaks
                definition.Settings.MergeOptions.Breaks.OnePagePerQuestionInRow = true;
                definition.Settings.MergeOptions.Breaks.OnePagePerQuestionInColumn = true;
                definition.Settings.MergeOptions.Breaks.OnePagePerResponseInEdge = true;
                definition.Settings.MergeOptions.Breaks.CalculationAlignment = 0;

                // suppressions
                definition.Settings.MergeOptions.Suppressions.Row.Activate = false;
                definition.Settings.MergeOptions.Suppressions.Column.Activate = false;
                definition.Settings.MergeOptions.Suppressions.Edge.Activate = false;
                definition.Settings.MergeOptions.Suppressions.Enabled3WaySuppression = false;

                // captions
                definition.Settings.MergeOptions.Captions.EdgeCaptionsInTheirOwnColumn = false;
                definition.Settings.MergeOptions.Captions.EmptyRowPerQuestion = false;
                definition.Settings.MergeOptions.Captions.EmptyRowPerResponse = false;
                definition.Settings.MergeOptions.Captions.EmptyColumnPerEdge = false;
                definition.Settings.MergeOptions.Captions.QuestionCaptionsInTheirOwnRow = false;
                definition.Settings.MergeOptions.Captions.ShowCalculationCaptions = false;
                definition.Settings.MergeOptions.Captions.ShowQuestionCaptionsInRow = false;
                definition.Settings.MergeOptions.Captions.ShowQuestionCaptionsInColumn = false;
                definition.Settings.MergeOptions.Captions.ShowQuestionCaptionsInEdge = false;
                definition.Settings.MergeOptions.Captions.ShowResponseCaptionsInRow = true;

                // calculations export to excel
                foreach (ICalculation calc in definition.Settings.Calculations)
                {
                    calc.Display = eCalculationDisplayType.NoDisplay;
                }
            }

            return DoCrossTab(definition);
        }

        /// <summary>
        /// Writes one result page. An empty format or "html" writes HTML together with the extra
        /// JSON parameters, and "json" writes the page's JSON. Any other value, including null,
        /// writes no output at all.
        /// </summary>
        void WriteCrossTabSuccess(IXTabDefinition definition, IXTabResultPage page, string format)
        {
            if (format == string.Empty || format == "html")
            {
                SetSuccessOutput(page.ResultToHTML(), GetCrossTabAdditionalParameters(definition), false);
            }
            if (format == "json")
            {
                SetSuccessOutput(page.ResultToJSON(), false);
            }
        }

        /// <summary>
        /// Builds a comma-separated JSON member list without enclosing braces, to be merged into
        /// the response by SetSuccessOutput. For example, a single-page definition with a ChartJS
        /// template gives "stylesheet":{…},"singlePage":true,"chart":&lt;definition&gt;. It returns
        /// an empty string for a null definition.
        /// </summary>
        static string GetCrossTabAdditionalParameters(IXTabDefinition definition)
        {
            string result = string.Empty;
            if (definition != null)
            {
                result = "\"stylesheet\":" + BuildJSONStylesheet(definition.TabStyle);

                if (definition.Settings.MergeOptions.Breaks.OnePageForEveryThing)
                {
                    result += ",\"singlePage\":true";
                }

                if (definition.ChartTemplate != null && definition.ChartTemplate.ChartEngine == eChartEngine.ChartJS)
                {
                    // The chart template's Definition is inserted verbatim, so it must already be
                    // valid JSON.
                    result += ",\"chart\":" + definition.ChartTemplate.Definition;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the definition stored on the token's portfolio item, with empty header and footer.
        /// A subpopulation in the token options replaces the definition's SubPopulationId. An
        /// unknown subpopulation fails the whole build.
        /// </summary>
        IXTabDefinition GetDefinitionPortfolioItemToken()
        {
            if (_portfolioItem == null)
            {
                SetException("error.cannotCreateCrossTabDef");
                return null;
            }

            IXTabDefinition definition = _portfolioItem.Definition;
            if (definition == null)
            {
                SetException("error.cannotCreateCrossTabDef");
                return null;
            }
            definition.IsAjaxSpecific = true;
            definition.Settings.MergeOptions.Headers.Headers =
                MergeOptionsFactory.GetHeader("Header", string.Empty, string.Empty, string.Empty);

            definition.Settings.MergeOptions.Headers.Footers =
                MergeOptionsFactory.GetHeader("Footer", string.Empty, string.Empty, string.Empty);

            if (_tokenOptions != null && _tokenOptions.ContainsKey("subpopulation"))
            {
                ISubPopulation subpop = GetXTabSubPopulation(_tokenOptions["subpopulation"]);
                if (subpop == null)
                {
                    SetException("error.cannotFoundSpecifySubPopulation");
                    return null;
                }
                definition.Properties.SubPopulationId = subpop.Id;
            }
            return definition;
        }

        /// <summary>
        /// Builds a definition from the request. When a portfolio item is found, its stored
        /// definition is the base. Otherwise a new definition from the factory is the base.
        /// isPortfolioItemDefinition true skips the portfolio item lookup. At least one axis
        /// profile or a portfolio item is required.
        /// </summary>
        IXTabDefinition GetXTabDefinition(bool isPortfolioItemDefinition)
        {
            IPortfolioItem portfolioItem = null;
            if (!isPortfolioItemDefinition)
            {
                portfolioItem = GetXTabPortfolioItem();
            }
            IQuestionCollection rowQuestions = GetProfile(ParamProfileRows, ParamRows);
            IQuestionCollection colQuestions = GetProfile(ParamProfileColumns, ParamColumns);
            IQuestionCollection edgeQuestions = GetProfile(ParamProfileEdges, ParamEdges);
            if (rowQuestions == null && colQuestions == null && edgeQuestions == null && portfolioItem == null)
            {
                SetException("error.noQuestionsDefined");
                return null;
            }
            IXTabDefinition definition = XTabFactory.GetDefinition(_context);
            definition.IsAjaxSpecific = true;

            bool loadedFromPortfolioItem = false;
            if (portfolioItem != null)
            {
                definition = portfolioItem.Definition;
                loadedFromPortfolioItem = true;
            }

            if (definition == null)
            {
                SetException("error.cannotCreateCrossTabDef");
                return null;
            }

            // On a portfolio item base, each axis sent in the request replaces that axis's stored
            // questions, and axes not sent keep theirs. On a new definition the questions are
            // simply added.
            if (rowQuestions != null)
            {
                if (loadedFromPortfolioItem)
                {
                    definition.QuestionsInRow.Clear();
                }
                foreach (IQuestion question in rowQuestions)
                {
                    definition.QuestionsInRow.Add(question);
                }
            }

            if (colQuestions != null)
            {
                if (loadedFromPortfolioItem)
                {
                    definition.QuestionsInColumn.Clear();
                }
                foreach (IQuestion question in colQuestions)
                {
                    definition.QuestionsInColumn.Add(question);
                }
            }

            if (edgeQuestions != null)
            {
                if (loadedFromPortfolioItem)
                {
                    definition.QuestionsInEdge.Clear();
                }
                foreach (IQuestion question in edgeQuestions)
                {
                    definition.QuestionsInEdge.Add(question);
                }
            }

            ITabStyle tabStyle = GetTabStyle();
            if (tabStyle != null)
            {
                definition.TabStyle = tabStyle;
            }

            // A chart in the request makes the requested calculations default to ChartOnly.
            // Without one they default to NoDisplay.
            bool displayCalculation = false;
            IChartTemplate chart = GetXTabChart();
            if (chart != null)
            {
                definition.ChartTemplate = chart;
                displayCalculation = true;
            }

            IXTabSettings settings = GetXTabSettings();
            if (settings != null)
            {
                definition.Settings = settings;
            }

            // When the request supplies calculations, they replace the definition's whole list
            // rather than being merged into it.
            ICalculationCollection calculations = GetXTabCalculations(
                !displayCalculation ?
                eCalculationDisplayType.NoDisplay :
                eCalculationDisplayType.ChartOnly,
                settings);
            if (calculations != null)
            {
                definition.Settings.Calculations.Clear();
                foreach (ICalculation calc in calculations)
                {
                    definition.Settings.Calculations.Add(calc);
                }
            }

            // Every calculation whose name matches gets the new script, not only the first one.
            Hashtable calculationChangeScript = GetXTabChangeScriptOfCalculation();
            if (calculationChangeScript != null)
            {
                string calcName = calculationChangeScript[ParamName].ToString();
                string calcScript = calculationChangeScript[ParamScript].ToString();
                foreach (ICalculation calc in definition.Settings.Calculations)
                {
                    if (calc.Name == calcName)
                    {
                        calc.Script = calcScript;
                    }
                }
            }

            // For display queries that request a chart, the calculation list is cut down to
            // chart-only calculations. With both row and column questions present, Inner
            // calculations are kept. Otherwise Total ones are kept. For example, rows only with A
            // (Total, Normal) and B (Inner, Normal) keeps only A, now set to ChartOnly.
            if (_request.Contains(ParamChart) && _queryType == "display")
            {
                bool hasDisplayableQuestion = (definition.QuestionsInRow.Count > 0 && definition.QuestionsInColumn.Count > 0);
                ICalculationCollection activeCalculations = CalculationFactory.GetCollection(_context);
                foreach (ICalculation calc in definition.Settings.Calculations)
                {

                    if (calc.Display == eCalculationDisplayType.Normal || calc.Display == eCalculationDisplayType.ChartOnly)
                    {
                        if (hasDisplayableQuestion && calc.GetCalculationType() == eCalculationType.Inner)
                        {
                            calc.Display = eCalculationDisplayType.ChartOnly;
                            activeCalculations.Add(calc);
                        }
                        else if (!hasDisplayableQuestion && calc.GetCalculationType() == eCalculationType.Total)
                        {
                            calc.Display = eCalculationDisplayType.ChartOnly;
                            activeCalculations.Add(calc);
                        }
                    }
                }
                // If nothing qualified, every selected calculation is kept as ChartOnly. The list
                // may still end up empty.
                if (activeCalculations.Count == 0)
                {
                    foreach (ICalculation calc in definition.Settings.Calculations)
                    {
                        if (calc.IsSelected)
                        {
                            calc.Display = eCalculationDisplayType.ChartOnly;
                            activeCalculations.Add(calc);
                        }
                    }
                }
                definition.Settings.Calculations = activeCalculations;
            }

            // This path adds the subpopulation to the definition's properties, while the token
            // path overwrites SubPopulationId.
            ISubPopulation subpopulation = GetXTabSubPopulation();
            if (subpopulation != null)
            {
                definition.Properties.AddSubPopulation(subpopulation.Id);
            }

            IWaveCollection waves = GetXTabWaves();
            if (waves != null)
            {
                definition.Waves = waves;
            }
            IWeighting weighting = GetWeighting();
            if (weighting != null)
            {
                definition.Properties.WeightingId = weighting.Id;
            }
            IUniverse universe = GetUniverse();
            if (universe != null)
            {
                definition.Properties.UniverseId = universe.Id;
            }

            ILoopLevel level = GetLevel();
            if (level != null)
            {
                definition.Properties.LevelId = level.Id;
            }

            // Header and footer are always reset to empty, so any text stored on a portfolio
            // item's definition is dropped.
            definition.Settings.MergeOptions.Headers.Headers =
                MergeOptionsFactory.GetHeader("Header", string.Empty, string.Empty, string.Empty);

            definition.Settings.MergeOptions.Headers.Footers =
                MergeOptionsFactory.GetHeader("Footer", string.Empty, string.Empty, string.Empty);

            // The title changes only when the request yields a non-empty one. Otherwise the base
            // definition's title is kept.
            string title = GetXTabTitle();
            if (title != string.Empty)
            {
                definition.Title = title;
            }

            return definition;
        }
    }
}
