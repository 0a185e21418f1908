/*
 * Establishes who is calling an embedded ajax request and then answers sub-population and survey
 * requests. Identity can come from an encrypted cookie, an encrypted SSO key parameter, the
 * Windows account of the request, a portfolio link id, or a portfolio or portfolio-item token, and
 * a separate check requires the referring page to match a configured domain list. The Init methods
 * return false when their source is absent or invalid. When they get far enough, they write shared
 * state: _authenticityToken, _explicitAuthenticityToken, _portfolio, _portfolioItem, _tokenOptions
 * and the current user on _context. Every Execute method reports failure through SetException and
 * its result through SetSuccessOutput, returning only a success flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElvoZa.Security;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Clauses;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Exchange;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Log;
using SyvonixVistaCmn.Log.ActionLog;
using SyvonixVistaCmn.Security.Cryptography;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Analysis;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Survey.UserData.Filter;
using SyvonixVistaCmn.User;

namespace BrivaRix.Models
{
    /// <summary>
    /// Ajax interface of askiavista embed
    /// </summary>
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        /// <summary>
        /// Reads the configured cookie and decrypts it with the shared portal key. It then looks up
        /// the stored authenticity token of the user whose Email column matches the decrypted
        /// "identity". It returns a hashtable holding "expiredAt" as a double and that token under
        /// ParamAuthenticityToken, the same two keys that GetDataFromSSOKey requires. Every failed
        /// step records "error.invalidSSOKey" and returns null.
        /// </summary>
        private Hashtable GetDataFromAzureCookie()
        {
            var cookie = _request.GetCookie(CookieAzure);
            if (cookie == null)
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            // The cookie is registered for removal as soon as it exists, even if decryption or
            // lookup fails later; the Contains check keeps the list free of duplicates.
            if (!RemovableCookies.Contains(CookieAzure))
            {
                RemovableCookies.Add(CookieAzure);
            }

            // The cookie value is URL-decoded before decryption, and an empty or whitespace result
            // is rejected before the decryptor is called.
            var encryptedData = Server.UrlDecode(cookie.Value);
            if (string.IsNullOrWhiteSpace(encryptedData))
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            var appSettings = AppSettings.GetInstance();
            var ssoPassphrase = appSettings[AppSettings.eKey.SyvonixPortalSharedKey];
            var data = Cryptography.DecryptDictionary(encryptedData, ssoPassphrase);
            if (data == null)
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            // Both entries are required: "identity" drives the user lookup and "expiredAt" is
            // copied into the result.
            if (!data.ContainsKey("identity") || !data.ContainsKey("expiredAt"))
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            var query = QueryFactory.GetQuery();
            // The identity goes through UserFactory.EncryptUserInfo before it is compared with the
            // Email column, so the column is matched against the encrypted form rather than the
            // plain identity.
            var sql = "SELECT [" + Table.Users.AuthenticityToken + "] FROM [" + Table.Users.TableName +
                           "] WHERE [" + Table.Users.Email + "]='" + Query.FormatString(UserFactory.EncryptUserInfo(data["identity"])) + "'";
            var reader = query.GetReader(sql);
            if (reader == null)
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            string authenticityToken = null;
            // Only the first row is read; when no user matches, the token stays null and is
            // rejected after the reader is closed.
            if (reader.Read())
            {
                authenticityToken = reader[Table.Users.AuthenticityToken].ToString();
            }
            
            // The reader is closed before the token check, so it is not left open on the rejection
            // path.
            reader.Close();
            if (string.IsNullOrWhiteSpace(authenticityToken))
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            return new Hashtable
            {
                { "expiredAt", Convert.ToDouble(data["expiredAt"]) },
                { ParamAuthenticityToken, authenticityToken }
            };
        }

        /// <summary>
        /// URL-decodes the SSO key parameter and decrypts it with TripleDES under the shared portal
        /// key. It then parses the plaintext as JSON and returns it only if it is an object holding
        /// both ParamAuthenticityToken and "expiredAt"; otherwise it records "error.invalidSSOKey"
        /// and returns null.
        /// </summary>
        private Hashtable GetDataFromSSOKey()
        {
            if (!_request.Contains(ParamSSOKey))
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            var ssoKey = Server.UrlDecode(_request[ParamSSOKey].ToString());
            // An empty key returns null without recording an exception, unlike a missing
            // parameter, so the two cases differ in whether an error is set.
            if (ssoKey == string.Empty)
            {
                return null;
            }

            var crypto = new CryptographyEngine(CryptographyEngine.AlgorithmType.Tripledes);
            var appSettings = AppSettings.GetInstance();
            var ssoPassphrase = appSettings[AppSettings.eKey.SyvonixPortalSharedKey];
            var data = crypto.Decrypt(ssoKey, ssoPassphrase);
            
            if (string.IsNullOrEmpty(data))
            {
                SetException("error.invalidSSOKey");
                return null;
            }

            var decoded = JSON.JsonDecode(data);
            if (decoded == null)
            {
                SetException("error.invalidSSOKey");
                return null;
            }
            // The IsHash check guards the cast below, since a JSON array or scalar would decode to
            // a non-null value that is not a Hashtable.
            if (!IsHash(decoded))
            {
                SetException("error.invalidSSOKey");
                return null;
            }
            var hash = (Hashtable)decoded;
            if (!hash.ContainsKey(ParamAuthenticityToken)
                || !hash.ContainsKey("expiredAt"))
            {
                SetException("error.invalidSSOKey");
                return null;
            }
            // The decoded object itself is returned, so any extra keys in the payload reach the
            // caller along with the two required ones.
            return hash;
        }

        /// <summary>
        /// Signs in the Windows user behind the request when the integrated-authentication setting
        /// is on. It finds the user by SAM account name, validates them, and issues both the
        /// implicit and explicit tokens. For one specific client application name, it also enforces
        /// the single-session rule before setting the current user.
        /// </summary>
        private bool InitWithActiveDirectoryAccount()
        {
            var appSettings = AppSettings.GetInstance();
            if (!Converter.ToBoolean(appSettings[AppSettings.eKey.IntegratedAuthentication]))
            {
                return false;
            }
            var confirmSessionDisconnection = false;
            // For this client name (compared lowercase), a request can carry a confirmation flag.
            // An explicit false stops the sign-in with the "requireLogin" token and an empty
            // success output. A true value is kept so that the concurrent-session wait below is
            // skipped.
            if (_context.ClientApplicationName.ToLowerInvariant() == "askiavista")
            {
                if (_request.Contains(ParamConfirmSessionDisconnection))
                {
                    confirmSessionDisconnection = JSONItemConvertToBool(_request[ParamConfirmSessionDisconnection]);
                    if (!confirmSessionDisconnection)
                    {
                        _authenticityToken = "requireLogin";
                        _explicitAuthenticityToken = string.Empty;
                        SetSuccessOutput(string.Empty, false);
                        return false;
                    }
                }
            }
            
            var samAccountName = ActiveDirectoryWrapper.GetCurrentSAMAccountName(_request.UserPrincipal);
            if (string.IsNullOrWhiteSpace(samAccountName))
            {
                return false;
            }
            var user = UserFactory.FindBySAMAccountName(_context, samAccountName);
            if (user == null)
            {
                return false;
            }
            if (!ValidateUser(user))
            {
                return false;
            }
            // An empty encrypted token means no token can be issued for this user, so sign-in
            // fails with an explicit error.
            _authenticityToken = EncryptAuthenticityToken(user);
            if (_authenticityToken == string.Empty)
            {
                SetException("error.invalidAuthenticityToken");
                return false;
            }
            _explicitAuthenticityToken = EncryptExplicitAuthenticityToken(user);
            if (_context.ClientApplicationName.ToLowerInvariant() == "askiavista")
            {
                if (user.IsConcurrentSessionsDisabled())
                {
                    // When concurrent sessions are disabled and a previous session id is recorded,
                    // a sign-in within 10 minutes of that session's last activity is held back.
                    // For example, with last activity at 09:00 the limit is 09:10: a request at
                    // 09:05 gets the confirmation marker, while one at 09:11 goes on and replaces
                    // the session id.
                    if (!confirmSessionDisconnection && user.LastSessionId != string.Empty)
                    {
                        // The last activity is stored as an OLE Automation date and is compared
                        // with local DateTime.Now.
                        var lastSessionActivity = DateTime.FromOADate(user.LastSessionActivity);
                        var sessionAgainAt = lastSessionActivity.AddMinutes(10);
                        if (DateTime.Now < sessionAgainAt)
                        {
                            // The token is set to the confirmation parameter's name as a marker,
                            // and the authentication type is still recorded. It is
                            // AuthenticityToken when an explicit token was produced, otherwise
                            // ImplicitToken.
                            _authenticityToken = ParamConfirmSessionDisconnection;
                            _context.Authentication = (_explicitAuthenticityToken != string.Empty) ? AuthenticationType.AuthenticityToken : AuthenticationType.ImplicitToken;
                            SetSuccessOutput(string.Empty, false);
                            return false;
                        }
                    }
                    // The session id is saved only after the wait check has passed or has been
                    // skipped by confirmation, so this session becomes the recorded one.
                    user.SaveLastSessionId(_context.SessionId);
                }
            }
            // The current user and the last-connection update happen only on the path that returns
            // true.
            _context.SetCurrentUser(user);
            user.UpdateLastConnection();
            SetSuccessOutput(string.Empty, false);
            return true;
        }

        /// <summary>
        /// Signs in as the creator of the portfolio that a link id points to. The link and the
        /// portfolio must both exist with a non-zero id, must not be deleted, and must refer to the
        /// same survey. On success the token becomes the "portfolioLink" marker rather than the
        /// encrypted user token.
        /// </summary>
        private bool InitWithPortfolioLink()
        {
            if (!_request.Contains(ParamLinkId))
            {
                return false;
            }
            var linkId = _request[ParamLinkId].ToString();
            if (linkId == string.Empty)
            {
                return false;
            }

            var portfolioLink = PortfolioFactory.GetPortfolioLink(_context, linkId);
            if (portfolioLink == null || portfolioLink.Id == 0 || portfolioLink.IsDeleted)
            {
                return false;
            }

            var portfolio = PortfolioFactory.GetPortfolio(_context, portfolioLink.PortfolioId);
            if (portfolio == null || portfolio.Id == 0 || portfolio.IsDeleted)
            {
                return false;
            }

            if (portfolio.SurveyId != portfolioLink.SurveyId)
            {
                return false;
            }

            // The portfolio and link are stored before the creator is validated, so they stay set
            // even when the method then returns false.
            _portfolio = portfolio;
            _context.SetPortfolioLink(portfolioLink);

            var user = UserFactory.GetUser(_context, portfolio.CreatedBy);
            if (!ValidateUser(user))
            {
                return false;
            }
            // The encrypted token is discarded; the call only checks that a token can be issued
            // for the creator.
            if (EncryptAuthenticityToken(user) == string.Empty)
            {
                return false;
            }

            _context.SetCurrentUser(user);
            _authenticityToken = "portfolioLink";
            return true;
        }

        /// <summary>
        /// Signs in as the creator of the portfolio named inside a portfolio token.
        /// PortfolioFactory.GetOptionsFromToken decodes the token into options, and the portfolio
        /// id is read from the ParamPortfolio key. A missing, zero-id or deleted portfolio fails
        /// the sign-in. On success the authentication type is PortfolioToken and the token field
        /// holds the parameter name as a marker.
        /// </summary>
        private bool InitWithPortfolioToken()
        {
            if (!_request.Contains(ParamPortfolioToken))
            {
                return false;
            }
            var portfolioToken = _request[ParamPortfolioToken].ToString();
            if (portfolioToken == string.Empty)
            {
                return false;
            }

            var options = PortfolioFactory.GetOptionsFromToken(portfolioToken);
            if (options == null)
            {
                return false;
            }
            if (!options.ContainsKey(ParamPortfolio))
            {
                return false;
            }

            var id = Converter.ToInt(options[ParamPortfolio].ToString());
            var portfolio = PortfolioFactory.GetPortfolio(_context, id);
            if (portfolio == null || portfolio.Id == 0 || portfolio.IsDeleted)
            {
                return false;
            }

            // The portfolio and the decoded options are kept before user validation, so they
            // remain set if validation fails.
            _portfolio = portfolio;
            _tokenOptions = options;

            var user = UserFactory.GetUser(_context, portfolio.CreatedBy);
            if (!ValidateUser(user))
            {
                return false;
            }
            if (EncryptAuthenticityToken(user) == string.Empty)
            {
                return false;
            }
            _context.SetCurrentUser(user);

            _context.Authentication = AuthenticationType.PortfolioToken;
            _authenticityToken = ParamPortfolioToken;
            return true;
        }
        /// <summary>
        /// Follows the same steps as InitWithPortfolioToken for a single portfolio item read from
        /// the ParamPortfolioItem key. Unlike the link path, there is no survey-consistency check.
        /// The item and options are kept before validation, and on success the authentication type
        /// becomes PortfolioItemToken.
        /// </summary>
        private bool InitWithPortfolioItemToken()
        {
            if (!_request.Contains(ParamPortfolioItemToken))
            {
                return false;
            }
            var portfolioItemToken = _request[ParamPortfolioItemToken].ToString();
            if (portfolioItemToken == string.Empty)
            {
                return false;
            }

            var options = PortfolioFactory.GetOptionsFromToken(portfolioItemToken);
            if (options == null)
            {
                return false;
            }
            if (!options.ContainsKey(ParamPortfolioItem))
            {
                return false;
            }

            var id = Converter.ToInt(options[ParamPortfolioItem].ToString());
            var portfolioItem = PortfolioFactory.GetPortfolioItem(_context, id);
            if (portfolioItem == null || portfolioItem.Id == 0 || portfolioItem.IsDeleted)
            {
                return false;
            }

            _portfolioItem = portfolioItem;
            _tokenOptions = options;

            var user = UserFactory.GetUser(_context, portfolioItem.CreatedBy);
            if (!ValidateUser(user))
            {
                return false;
            }
            if (EncryptAuthenticityToken(user) == string.Empty)
            {
                return false;
            }
            _context.SetCurrentUser(user);

            _context.Authentication = AuthenticationType.PortfolioItemToken;
            _authenticityToken = ParamPortfolioItemToken;
            return true;
        }


        /// <summary>
        /// Accepts the request only when its referrer matches the AllowedDomains setting, a
        /// semicolon-separated list of glob patterns. With no referrer at all, a plain HTML error
        /// page is written straight into Output rather than going through SetException. In the
        /// other failure cases the token is cleared and a security-level exception is recorded.
        /// </summary>
        private bool ValidateDomain()
        {
            if (_request.UrlReferrer == null)
            {
                Output = "<html><head><title>BrivaRix</title></head><body style=\"color:red;\">This page have to be called using an JAVASCRIPT request</body></html>";
                ContentType = "text/html";
                return false;
            }
            var appSettings = AppSettings.GetInstance();
            string strDomains = appSettings[AppSettings.eAJAXKey.AllowedDomains];
            if (strDomains.Trim() == string.Empty)
            {
                _authenticityToken = string.Empty;
                SetException("error.allowedDomainsUndefined", ExceptionLevel.Security);
                return false;
            }
            IList<string> allowedDomains = new List<string>();
            var domains = strDomains.Split(new[] { ';' });
            // Entries are trimmed, lowercased, emptied entries dropped and duplicates skipped; the
            // Contains test sees earlier additions because Where runs per element during the loop.
            // For example, " A ; ;a;B" yields the list a, b.
            foreach (var domain in domains.Where(domain => domain.Trim() != string.Empty).Where(domain => !allowedDomains.Contains(domain.Trim().ToLower())))
            {
                allowedDomains.Add(domain.Trim().ToLower());
            }
            // A setting made only of separators, such as ";;", passes the blank check above but
            // leaves no entries, so it is caught here.
            if (allowedDomains.Count == 0)
            {
                _authenticityToken = string.Empty;
                SetException("error.allowedDomainsUndefined", ExceptionLevel.Security);
                return false;
            }
            // The authority part holds the scheme, host and port, and the path part adds the path
            // without the query string. A pattern can therefore allow a whole host or a single
            // page.
            var strAuthority = _request.UrlReferrer.GetLeftPart(UriPartial.Authority).ToLower();
            var strPath = _request.UrlReferrer.GetLeftPart(UriPartial.Path).ToLower();
            if (allowedDomains.Any(domain => IsMatchGlobPattern(strAuthority, domain) || IsMatchGlobPattern(strPath, domain)))
            {
                return true;
            }

            _authenticityToken = string.Empty;
            SetException("error.pageNotAllowedToQuery", ExceptionLevel.Security);
            return false;
        }

        /// <summary>
        /// Returns one sub-population chosen by the id parameter, which wins over name; GetId
        /// resolves either form. The user must have access to the "properties"/"subPopulations"
        /// area. The sub-population must also appear in the user's collection, so one that exists
        /// but is not in that collection is reported as not found.
        /// </summary>
        private bool ExecuteGetSubPopulation()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "subPopulations"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }

            var idOrName = "";
            if (_request.Contains(ParamId))
            {
                idOrName = _request[ParamId].ToString();
            }
            else if (_request.Contains(ParamName))
            {
                idOrName = _request[ParamName].ToString();
            }

            if (idOrName == "")
            {
                SetException("error.expectedIdOrName");
                return false;
            }
            var id = GetId(Table.SubPopulations, idOrName);
            if (id == 0)
            {
                SetException("error.cannotFoundSpecifySubPopulation");
                return false;
            }
            var collection = SubPopulationFactory.GetCollection(_context);

            if (collection == null)
            {
                SetException("error.cannotFoundListOfSubPops");
                return false;
            }

            var subPopulation = SubPopulationFactory.GetSubPopulation(_context, id);
            if (subPopulation == null || subPopulation.Id == 0)
            {
                SetException("error.cannotFoundSpecifySubPopulation");
                return false;
            }
            var isInCollection = collection.Cast<ISubPopulation>().Any(item => item.Id == subPopulation.Id);
            if (!isInCollection)
            {
                SetException("error.cannotFoundSpecifySubPopulation");
                return false;
            }
            // In verbose mode the script adaptor is passed to ToJSON; otherwise a null adaptor is
            // passed.
            ISyvonixScriptAdapator adaptor = null;
            if (IsVerbose())
            {
                adaptor = _syvonixScriptAdaptor;
            }

            SetSuccessOutput(subPopulation.ToJSON(adaptor), false);
            return true;
        }

        /// <summary>
        /// Serialises the user's whole sub-population collection, under the same access check and
        /// verbose rule as the single lookup.
        /// </summary>
        private bool ExecuteGetSubPopulations()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "subPopulations"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            var collection = SubPopulationFactory.GetCollection(_context);

            if (collection == null)
            {
                SetException("error.cannotFoundListOfSubPops");
                return false;
            }

            ISyvonixScriptAdapator adaptor = null;
            if (IsVerbose())
            {
                adaptor = _syvonixScriptAdaptor;
            }

            SetSuccessOutput(collection.ToJSON(adaptor), false);
            return true;
        }


        /// <summary>
        /// Returns the first sub-population whose name equals the given one exactly, using ordinal,
        /// case-sensitive string equality, or null when none matches.
        /// </summary>
        private static ISubPopulation FindSubPopulationByName(ISubPopulationCollection collection, string name)
        {
            return collection.Cast<ISubPopulation>().FirstOrDefault(subPop => subPop.Name == name);
        }

        /// <summary>
        /// Matches on the entry code of each item's response and returns null when none matches.
        /// </summary>
        private static IResponseOfCalculatedQuestion FindResponseOfCalculatedQuestion(IBasicList<IResponseOfCalculatedQuestion> collection, string entryCode)
        {
            return collection.FirstOrDefault(item => item.Response.EntryCode == entryCode);
        }

        /// <summary>
        /// Creates or updates one sub-population for each selected standard response of a closed
        /// question. Names come from a template in which {Q} becomes the question's short caption
        /// and {R} becomes the response caption. A template without {R} gets " {R}" appended. For
        /// example, "Age {Q}" becomes "Age {Q} {R}", then "Age Q1 {R}", then "Age Q1 18-24" for a
        /// response captioned 18-24.
        /// </summary>
        private bool SaveSubPopulationForEachResponses()
        {
            if (!_request.Contains(ParamQuestion))
            {
                SetException("error.expectedQuestionParam");
                return false;
            }

            var question = JSONItemToQuestion(_request[ParamQuestion]);
            if (question == null)
            {
                SetException("error.cannotFoundQuestion");
                return false;
            }

            if (!question.IsClosed())
            {
                SetException("error.expectedClosedQuestion");
                return false;
            }

            var strName = "{R}";

            if (_request.Contains(ParamName))
            {
                strName = _request[ParamName].ToString();
                if (!strName.Contains("{R}"))
                {
                    if (strName.Length != 0)
                    {
                        strName += " ";
                    }
                    strName += "{R}";
                }
            }
            strName = strName.Replace("{Q}", question.ShortCaption);

            var successJson = new JSONBuilder();
            var errorsJson = new JSONBuilder();
            
            var errors = false;
            var success = false;
            // With overwrite, an existing sub-population with the same generated name is reused
            // and saved again; otherwise a new object from the factory is used.
            var overwrite = false;
            var useDefinition = false;
            if (_request.Contains(ParamOverwrite))
            {
                overwrite = JSONItemConvertToBool(_request[ParamOverwrite]);
            }
            if (_request.Contains(ParamUseDefinition))
            {
                useDefinition = JSONItemConvertToBool(_request[ParamUseDefinition]);
            }
            var collection = SubPopulationFactory.GetCollection(_context);
            IResponseOfCalculatedQuestionCollection calculatedResponses = null;
            // With useDefinition, the script comes from the matching response of the question's
            // calculated question, found by entry code, provided that question has a positive id.
            if (useDefinition && question.CalculatedQuestion != null && question.CalculatedQuestion.Id > 0)
            {
                calculatedResponses = question.CalculatedQuestion.Responses;
            }
            foreach (var response in question.Responses.Where(response => response.IsSelected && response.Type == eResponseType.Standard))
            {
                var strResponseName = strName.Replace("{R}", response.Caption);
                ISubPopulation subPop = null;

                if (overwrite)
                {
                    subPop = FindSubPopulationByName(collection, strResponseName);
                }

                if (subPop == null)
                {
                    subPop = SubPopulationFactory.GetSubPopulation(_context);
                }
                subPop.Name = strResponseName;
                subPop.ApplyTo = 1;
                subPop.SurveyId = _context.Survey.Id;
                var strScript = string.Empty;
                if (calculatedResponses != null)
                {
                    var collectionItem = FindResponseOfCalculatedQuestion(calculatedResponses, response.EntryCode);
                    if (collectionItem != null)
                    {
                        strScript = collectionItem.Script;
                    }
                }
                // Without a calculated script, a script is built from the question's shortcut, key
                // and the response's entry code.
                if (strScript == string.Empty)
                {
                    strScript = "'#askiascript -gui -v2.0\r\n(((^" + question.Shortcut + "(" + question.Key + ")^ Has {\"" + response.EntryCode + "\"})))";
                }
                subPop.Script = strScript;
                var saved = subPop.Save();

                var currentResult = new JSONBuilder();
                currentResult.OpenObject();
                currentResult.Append("response", response.ToJSON(), false);

                // A failed save does not stop the loop. Each response adds an entry to either the
                // success or the error list, holding the response JSON plus either the saved
                // sub-population or the error message.
                if (!saved)
                {
                    errors = true;

                    var error = "Unknow error";
                    if (subPop.LastException != null)
                    {
                        error = subPop.LastException.Message;
                    }

                    currentResult.Append("error", error);
                    currentResult.CloseObject();
                    errorsJson.Append(currentResult);
                    continue;
                }

                success = true;
                currentResult.Append(ParamSubPopulation, subPop.ToJSON(), false);
                currentResult.CloseObject();
                successJson.Append(currentResult);
            }
            // The call fails only when no selected standard response was processed. If at least
            // one was processed, it returns true even when every save failed, and the failures
            // appear under "errors".
            if (!success && !errors)
            {
                SetException("error.noSubPopulationsCreated");
                return false;
            }
            // The "success" and "errors" keys are written only when their list has at least one
            // entry.
            var outputJson = new JSONBuilder();
            outputJson.OpenObject();
            if (success)
            {
                outputJson.Append("success", successJson);
            }
            if (errors)
            {
                outputJson.Append("errors", errorsJson);
            }
            outputJson.CloseObject();
            SetSuccessOutput(outputJson.ToString(), false);
            return true;
        }

        /// <summary>
        /// Saves a sub-population from request fields and needs a subPopulations permission other
        /// than None. A question parameter hands the whole request to the per-response path.
        /// Otherwise a numeric id selects an existing sub-population, which must belong to the
        /// current survey, while an absent or zero id creates a new one for the current survey. A
        /// non-numeric id is rejected.
        /// </summary>
        private bool ExecuteSaveSubPopulation()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("subPopulations") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            if (_request.Contains(ParamQuestion))
            {
                return SaveSubPopulationForEachResponses();
            }
            var id = 0;
            
            if (_request.Contains(ParamId))
            {
                var strId = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(strId))
                {
                    id = Converter.ToInt(strId);
                }
                else
                {
                    SetException("error.invalidSubPopulationId");
                    return false;
                }
            }
            ISubPopulation sub;
            if (id != 0)
            {
                sub = SubPopulationFactory.GetSubPopulation(_context, id);
                if (sub == null)
                {
                    SetException("error.cannotFoundSpecifySubPopulation");
                    return false;
                }
                if (sub.SurveyId != _context.Survey.Id)
                {
                    SetException("error.cannotFoundSpecifySubPopulation");
                    return false;
                }
            }
            else
            {
                sub = SubPopulationFactory.GetSubPopulation(_context);
                sub.SurveyId = _context.Survey.Id;
            }
            sub.ApplyTo = 1;

            if (_request.Contains(ParamName))
            {
                sub.Name = _request[ParamName].ToString();
            }
            if (_request.Contains(ParamDescription))
            {
                sub.Description = _request[ParamDescription].ToString();
            }

            // The definition parameter takes precedence over script. The code is validated first,
            // any validation exception aborts before saving, and the uglified form of the
            // validated code is stored.
            if (_request.Contains(ParamDefinition) || _request.Contains(ParamScript))
            {
                var strCode = string.Empty;
                if (_request.Contains(ParamDefinition))
                {
                    strCode = _request[ParamDefinition].ToString();
                }
                else if (_request.Contains(ParamScript))
                {
                    strCode = _request[ParamScript].ToString();
                }
                var result = ValidateScript(strCode, 0, -1);
                if (result.Exception != null)
                {
                    SetException(result.Exception.ToString());
                    return false;
                }
                sub.Script = result.Uglified;
            }

            // The save mode is chosen in order: the temporary flag saves to the session, ids up to
            // eParameterID.SubPopulation_Max use TemporarySaved, and everything else uses the
            // default save.
            bool saved;
            if (_request.Contains(ParamTemporary) && JSONItemConvertToBool(_request[ParamTemporary]))
            {
                saved = sub.Save(eSubPopulationSaveMethod.Session);
            }
            else if (sub.Id <= (int)eParameterID.SubPopulation_Max)
            {
                saved = sub.Save(eSubPopulationSaveMethod.TemporarySaved);
            }
            else
            {
                saved = sub.Save();
            }

            if (saved)
            {
                SetSuccessOutput(sub.ToJSON(_syvonixScriptAdaptor), false);
                return true;
            }
            SetException(sub.LastException.Message);
            return false;
        }

        /// <summary>
        /// Deletes one sub-population identified by a numeric, non-zero id from the current survey.
        /// Both a missing id and a non-numeric one give "error.invalidSubPopulationId". On success
        /// it returns the JSON of the deleted object.
        /// </summary>
        private bool ExecuteDeleteSubPopulation()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("subPopulations") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            var id = 0;

            if (_request.Contains(ParamId))
            {
                var strId = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(strId))
                {
                    id = Converter.ToInt(strId);
                }
                else
                {
                    SetException("error.invalidSubPopulationId");
                    return false;
                }
            }
            if (id == 0)
            {
                SetException("error.invalidSubPopulationId");
                return false;
            }

            var sub = SubPopulationFactory.GetSubPopulation(_context, id);
            if (sub == null)
            {
                SetException("error.cannotFoundSpecifySubPopulation");
                return false;
            }
            if (sub.SurveyId != _context.Survey.Id)
            {
                SetException("error.cannotFoundSpecifySubPopulation");
                return false;
            }
            if (sub.Delete())
            {
                SetSuccessOutput(sub.ToJSON(_syvonixScriptAdaptor), false);
                return true;
            }
            SetException(sub.LastException.Message);
            return false;
        }


        /// <summary>
        /// Returns the survey collection loaded by the factory with its flag set to true; no
        /// authorization check is made here.
        /// </summary>
        private bool ExecuteGetSurveys()
        {
            var collection = SurveyFactory.GetCollection(_context, true);
            if (collection == null)
            {
                SetException("error.cannotFoundListOfSurveys");
                return false;
            }
            SetSuccessOutput(collection.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Requires a current survey and settings on the context. It then reloads the settings in
        /// full through the factory instead of serialising the context copy.
        /// </summary>
        private bool ExecuteGetSurveySettings()
        {
            if (_context == null || _context.Survey == null)
            {
                SetException("error.cannotFoundSurvey");
                return false;
            }
            if (_context.SurveySettings == null)
            {
                SetException("error.cannotFoundSettingsForUserAndSurvey");
                return false;
            }

            var settings = SurveySettingsFactory.GetSurveySettings(_context, eSurveySettingsLoadMode.Full);
            SetSuccessOutput(settings.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Resolves the sub-population parameter used by survey settings. "-1" yields the
        /// all-interviews sub-population. Other values go through GetId and must name an existing,
        /// undeleted sub-population of the current survey. An absent parameter and an invalid one
        /// both return null.
        /// </summary>
        private ISubPopulation GetSubPopulationForSurveySettings()
        {
            if (!_request.Contains(ParamSubPopulation))
            {
                return null;
            }
            var strId = _request[ParamSubPopulation].ToString();
            if (strId == "-1")
            {
                return SubPopulationFactory.GetAllInterviews(_context);
            }
            var id = GetId(Table.SubPopulations, strId);
            if (id <= 0)
            {
                return null;
            }
            var sub = SubPopulationFactory.GetSubPopulation(_context, id);
            if (sub == null)
            {
                return null;
            }
            if (sub.IsDeleted)
            {
                return null;
            }
            if (sub.SurveyId != _context.Survey.Id)
            {
                return null;
            }
            return sub;
        }

        /// <summary>
        /// Resolves the chart parameter used by survey settings. A numeric 0 yields the "no chart"
        /// template. Other values go through GetId, so "12" looks up id 12. A missing, unresolved
        /// or deleted template returns null.
        /// </summary>
        private IChartTemplate GetChartTemplateForSurveySettings()
        {
            if (!_request.Contains(ParamChart))
            {
                return null;
            }
            // The number test comes before the conversion, so only an actual numeric 0 selects "no
            // chart" and names are left to GetId.
            if (MathUsefull.IsNumber(_request[ParamChart]) && Converter.ToInt(_request[ParamChart]) == 0)
            {
                return ChartTemplateFactory.GetNoChart();
            }

            var id = GetId(Table.ChartTemplates, _request[ParamChart].ToString());
            if (id <= 0)
            {
                return null;
            }

            var chart = ChartTemplateFactory.GetChartTemplate(_context, id);
            if (chart == null)
            {
                return null;
            }
            if (!chart.IsDeleted)
            {
                return chart;
            }
            return null;
        }
    }
}
