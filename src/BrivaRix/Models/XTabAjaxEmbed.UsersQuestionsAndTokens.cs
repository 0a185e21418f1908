/*
 * Authenticates callers of an embedded cross-tab endpoint and serves profiles, questions,
 * responses, contacts and cross-tab pages as JSON or HTML. Each action returns a bool and reports
 * through shared state: SetSuccessOutput on success, or SetException with an error key on failure,
 * while a few actions write Output and ContentType directly. The constructor builds the context,
 * the parameter whitelist and a wrapped request, then copies request metadata into the context.
 * InitWithExplicitAuthenticityToken reads _context.User, so it depends on the && in
 * InitAuthentication running it only after InitWithAuthenticityToken has set the current user.
 * Session tokens are encrypted with the Hybrid engine, keyed by the host application name or by
 * ExplicitTokenSecretKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using System.Text;
using System.Web;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Security.Cryptography;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace BrivaRix.Models
{
    //ReSharper disable once UnusedMember.Global
    public partial class XTabAjaxEmbed : SyvonixVistaCmn.Core.IExceptionnable
    {
        #region authenticate function for password credential
        /// <summary>
        /// Resolves a user from a token plus a password. If user Id 1 matches the token and the
        /// password equals a non-empty AdministratorTestPassword setting, that user is returned at
        /// once. Otherwise the password is encrypted and the Users table is queried for a row whose
        /// token and stored password both match. When the reader cannot be opened, or no row
        /// matches, the method sets an exception and returns null.
        /// </summary>
        private SyvonixVistaCmn.User.IUser FindUserByAuthenticityTokenAndPassword(String authenticityToken, String password)
        {
            SyvonixVistaCmn.User.IUser user = SyvonixVistaCmn.User.UserFactory.FindByAuthenticityToken(_context, authenticityToken);
            if (user != null)
            {
                // The shortcut needs all three conditions. An empty setting, or any user other
                // than Id 1, always falls through to the database lookup.
                string testPassword = AppSettings.GetInstance()[AppSettings.eKey.AdministratorTestPassword];
                if (user.Id == 1 && testPassword != string.Empty && password == testPassword)
                {
                    //This is a trick to quick test, only while the AdministratorTestPassword setting holds a password;
                    return user;
                }
            }
            // The query compares against the encrypted form, so a match requires the same DES
            // cipher-feedback algorithm that produced the stored value.
            CryptographyEngine cryptographyEngine = new CryptographyEngine(CryptographyEngine.AlgorithmType.DesCipherFeedbackBlockAscii);
            String encryptedPassword = cryptographyEngine.Encrypt(password);
            String szQuery = "SELECT * FROM " + SyvonixVistaCmn.DataAccessLayer.Schemas.Table.Users.TableName
                + " WHERE [" + Table.Users.AuthenticityToken + "]='" + SyvonixVistaCmn.DataAccessLayer.Query.FormatString(authenticityToken)
                + "' AND [" + Table.Users.Password + "]='" + SyvonixVistaCmn.DataAccessLayer.Query.FormatString(encryptedPassword) + "';";

            SyvonixVistaCmn.DataAccessLayer.Query query = GetQuery();
            IDataReader dr = query.GetReader(szQuery);
            if (dr == null)
            {
                SetException("error.cannotReadUsersTable");
                return null;
            }

            SyvonixVistaCmn.User.IUser myUser = null;
            // Only the first matching row is read. Any further rows with the same token and
            // password are ignored.
            if (dr.Read())
            {
                SyvonixVistaCmn.DataAccessLayer.IDbObject dbObject = new SyvonixVistaCmn.DataAccessLayer.DbObjectComposite(_context, Table.Users, dr);
                myUser = SyvonixVistaCmn.User.UserFactory.GetUser(_context, dbObject);
            }
            // The reader is closed on both paths, found and not found, before the result is
            // checked.
            dr.Close();

            // A null here covers both an unknown token and a wrong password, and both report
            // incorrectPassword, so the caller cannot tell which one failed.
            if (myUser == null) { SetException("error.incorrectPassword"); }

            return myUser;
        }

        /// <summary>
        /// Runs the checks in a fixed order: existence, disabled, deleted, group licence expiry,
        /// then password expiry. The first failure sets its own error key and returns false, so
        /// only one reason is ever reported.
        /// </summary>
        private bool ValidateUser(SyvonixVistaCmn.User.IUser myUser)
        {
            if (myUser == null) { SetException("error.cannotFoundUser"); return false; }
            if (myUser.IsDisabled) { SetException("error.userAccountDisabled"); return false; }
            if (myUser.IsDeleted) { SetException("error.userAccountDeleted"); return false; }

            //check licence expiration
            IGroup group = GroupFactory.GetGroup(_context, myUser.GroupId);
            // Licence expiration is an OLE Automation date, counted in days. A value of zero or
            // below means the group's licence never expires.
            if (group.LicenceExpiration > 0.0)
            {
                // Example: an expiration of 45000.0 checked at 45000.5 (noon on that day) counts
                // as expired, because 45000.0 <= 45000.5. At exactly 45000.0 the licence is also
                // already expired.
                if (group.LicenceExpiration <= Math.Abs(DateTime.Now.ToOADate()))
                {
                    SetException("error.licenseExpired");
                    return false;
                }
            }

            //Validate password expiration
            SyvonixVistaCmn.User.Right rightO = new SyvonixVistaCmn.User.Right(_context, myUser.RightId);
            // MaxUnits of zero or below disables password expiry. Otherwise it is the number of
            // days a password stays valid after DateOfPasswordChange, which is also stored as an
            // OA date.
            if (rightO.Authentication["PasswordExpiration"].MaxUnits > 0)
            {
                DateTime old = DateTime.FromOADate(myUser.DateOfPasswordChange);
                int password_expiration = rightO.Authentication["PasswordExpiration"].MaxUnits;
                DateTime final = old.AddDays(password_expiration);
                // Example: a password changed at day D with MaxUnits 90 expires at D + 90 days. It
                // is rejected from that exact instant on, because Compare returns 0 or less.
                if (DateTime.Compare(final, DateTime.Now) <= 0)
                {
                    SetException("error.passwordExpired");
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region WebService functions for xTab
        /// <summary>
        /// Runs the cross-tab with null export settings and serializes the result pages. A null
        /// collection returns false without setting an error here. An empty collection reports
        /// noResult. Extra response parameters come from the collection's Definition.
        /// </summary>
        private bool ExecuteGetPages()
        {
            IXTabResultPageCollection pageCollection = DoCrossTab((ExportSettings)null);
            if (pageCollection == null) { return false; }
            if (pageCollection.Count == 0)
            {
                SetException("error.noResult");
                return false;
            }
            else
            {
                String szJson = pageCollection.ToJSON(GetJsonXTabSettings());
                SetSuccessOutput(szJson, GetCrossTabAdditionalParameters(pageCollection.Definition), false);
                return true;
            }
        }

        #endregion
        #region Profiles webservice functions

        /// <summary>
        /// Rejects the call when there is no Authorization object or when the "profiles" permission
        /// equals Avoid. Otherwise it lists the profile collection, with property details and
        /// verbosity taken from the request.
        /// </summary>
        private bool ExecuteGetProfiles()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("profiles") == (int)SyvonixVistaCmn.User.Permission.Avoid)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IProfileQuestionsCollection profiles = ProfileQuestionsFactory.GetCollection(_context);

            if (profiles == null)
            {
                SetException("error.cannotFoundListOfProfiles");
                return false;
            }
            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, IsVerbose(), false, false)
            {
                ShowProperties = true
            };
            SetSuccessOutput(profiles.ToJSON(settings), false);
            return true;
        }

        /// <summary>
        /// Creates or updates a saved profile. A missing id leaves id at 0, which builds a new
        /// profile tied to the current survey. A numeric id loads an existing profile. A
        /// non-numeric id fails with invalidProfileId. Numeric "0" is treated the same as a missing
        /// id.
        /// </summary>
        private bool ExecuteSaveProfile()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("profiles") == (int)SyvonixVistaCmn.User.Permission.Avoid)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                String value = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(value))
                {
                    id = Converter.ToInt(value);
                }
                else
                {
                    SetException("error.invalidProfileId");
                    return false;
                }
            }
            IProfileQuestions profileQuestions;
            if (id != 0)
            {
                profileQuestions = ProfileQuestionsFactory.GetProfile(_context, id);
                if (profileQuestions == null)
                {
                    SetException("error.cannotFoundSpecifyProfile");
                    return false;
                }
                // A profile from another survey is reported with the same not-found key as a
                // missing one, so the response does not reveal that the id exists.
                if (profileQuestions.SurveyId != _context.Survey.Id)
                {
                    SetException("error.cannotFoundSpecifyProfile");
                    return false;
                }
            }
            else
            {
                profileQuestions = ProfileQuestionsFactory.GetProfile(_context);
                profileQuestions.SurveyId = _context.Survey.Id;
            }
            // ApplyTo is overwritten on every save, whether the profile is new or existing.
            profileQuestions.ApplyTo = 1;

            if (_request.Contains(ParamName))
            {
                profileQuestions.Name = _request[ParamName].ToString();
            }

            // The definition is parsed through GetProfile, reading the definition parameter rather
            // than a profile name, and is stored as XML. A new profile must supply one. An
            // existing profile keeps its stored definition when the parameter is absent.
            if (_request.Contains(ParamDefinition))
            {
                IQuestionCollection questions = GetProfile(String.Empty, ParamDefinition);
                if (questions == null)
                {
                    SetException("error.invalidProfileDefinition");
                    return false;
                }
                profileQuestions.Definition = questions.ToXml();
            }
            else
            {
                if (id == 0)
                {
                    SetException("error.invalidProfileDefinition");
                    return false;
                }
            }

            // On success the saved profile is echoed as verbose JSON whatever IsVerbose returns.
            // On failure the message text of LastException is passed to SetException.
            if (profileQuestions.Save())
            {
                JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, true, false, false)
                {
                    ShowProperties = true
                };
                SetSuccessOutput(profileQuestions.ToJSON(settings), false);
                return true;
            }
            SetException(profileQuestions.LastException.Message);
            return false;
        }

        /// <summary>
        /// Uses the same permission check, id parsing and survey check as ExecuteSaveProfile. With
        /// no id, or id 0, it builds a new profile bound to the current survey and calls Delete on
        /// that object.
        /// </summary>
        private bool ExecuteDeleteProfile()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("profiles") == (int) SyvonixVistaCmn.User.Permission.Avoid)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int id = 0;
            if (_request.Contains(ParamId))
            {
                String value = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(value))
                {
                    id = Converter.ToInt(value);
                }
                else
                {
                    SetException("error.invalidProfileId");
                    return false;
                }
            }
            IProfileQuestions profileQuestions;
            if (id != 0)
            {
                profileQuestions = ProfileQuestionsFactory.GetProfile(_context, id);
                if (profileQuestions == null)
                {
                    SetException("error.cannotFoundSpecifyProfile");
                    return false;
                }
                if (profileQuestions.SurveyId != _context.Survey.Id)
                {
                    SetException("error.cannotFoundSpecifyProfile");
                    return false;
                }
            }
            else
            {
                profileQuestions = ProfileQuestionsFactory.GetProfile(_context);
                profileQuestions.SurveyId = _context.Survey.Id;
            }

            if (profileQuestions.Delete())
            {
                JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, true, false, false)
                {
                    ShowProperties = true
                };
                // The deleted profile's data is echoed back as verbose JSON, so the client can see
                // what was removed.
                SetSuccessOutput(profileQuestions.ToJSON(settings), false);
                return true;
            }
            SetException(profileQuestions.LastException.Message);
            return false;
        }
        #endregion
        #region Questions webservice functions

        /// <summary>
        /// When a profile parameter is present, returns that profile's visible questions. Otherwise
        /// it returns the whole questionnaire structure.
        /// </summary>
        private bool ExecuteGetQuestions()
        {
            return _request.Contains(ParamProfile) ? GetQuestionsProfile() : GetQuestionsNodes();
        }

        /// <summary>
        /// Loads the questions named by the profile parameter, requires survey settings for the
        /// context, then copies into a new collection only the questions the survey package does
        /// not hide.
        /// </summary>
        private bool GetQuestionsProfile()
        {
            IQuestionCollection output = GetProfile(ParamProfile, String.Empty);
            if (output == null)
            {
                SetException("error.cannotFoundProfile");
                return false;
            }

            if (_context.SurveySettings == null)
            {
                SetException("error.cannotFoundSettingsForUserAndSurvey");
                return false;
            }

            ISurveyPackage package = _context.Package;
            IQuestionCollection visibleQuestions = QuestionFactory.GetCollection(_context);
            foreach (IQuestion question in output)
            {
                // A null package hides nothing, so every question in the profile is kept.
                if (package != null && package.IsQuestionHidden(question.Key)) //obviously invisible questions 
                {
                    continue;
                }
                visibleQuestions.Add(question);
            }

            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, IsVerbose(), false, false)
            {
                ShowProperties = true
            };
            SetSuccessOutput(visibleQuestions.ToJSON(settings), false);
            return true;
        }

        private bool GetQuestionsNodes()
        {
            // Serializes the whole questionnaire in one call. This path has no failure branch and
            // always reports success.
            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, IsVerbose(), true, false);
            String output = SurveyStructure.GetJSONQuestionnaire(_context, -1, settings);

            SetSuccessOutput(output, false);
            return true;
        }

        /// <summary>
        /// Searches questions by the text in the question parameter. Only a null result is an
        /// error, so an empty collection is returned as a successful, empty JSON list.
        /// </summary>
        private bool ExecuteSearch()
        {
            if (!_request.Contains(ParamQuestion))
            {
                SetException("error.expectedQuestionParam");
                return false;
            }
            IQuestionCollection questions = QuestionFactory.Search(_context, _request[ParamQuestion].ToString());
            if (questions == null)
            {
                SetException("error.cannotFoundQuestion");
                return false;
            }

            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, IsVerbose(), true, false);
            SetSuccessOutput(questions.ToJSON(settings), false);
            return true;
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Defaults to "display" when a request does not set a query type.
        /// </summary>
        private string _queryType = "display";
        private Hashtable _tokenOptions = new Hashtable();
        private string _tableFormat = string.Empty;
        private string _chartFormat = string.Empty;
        /// <summary>
        /// Created once for each handler instance and never reassigned.
        /// </summary>
        private readonly ISubPopulationCollection _tempSubPops = SubPopulationFactory.GetCollection();
        private JSONBuilder _transactionOutput = new JSONBuilder();
        /// <summary>
        /// Starts as the incoming token. It is then replaced by a freshly encrypted token, or by a
        /// status word ("requireLogin", "sessionTimeout", "sessionDisconnected") that tells the
        /// client why authentication stopped.
        /// </summary>
        private string _authenticityToken = string.Empty;
        /// <summary>
        /// Holds the raw explicit token read from the request. It is later replaced by a refreshed
        /// encrypted token, or cleared when the explicit token is dropped.
        /// </summary>
        private string _explicitAuthenticityToken = string.Empty;
        #endregion
        /// <summary>
        /// Creates the context from the application-name parameter when it is present and
        /// non-empty, otherwise from the default. Output properties start as empty values rather
        /// than null. InitRequestContext reads both _request and _context, so it runs last.
        /// </summary>
        public XTabAjaxEmbed(HttpRequest request, HttpResponse response, HttpServerUtility server, IPrincipal userPrincipal)
        {
            _context = string.IsNullOrEmpty(request.Params[ParamAppName])
                ? ContextFactory.CreateNewContext()
                : ContextFactory.CreateNewContext(request.Params[ParamAppName]);
            _syvonixScriptAdaptor = SyvonixScriptAdaptorFactory.GetAdaptor(_context);

            ContentType = string.Empty;
            Output = string.Empty;
            RemovableCookies = new List<String>();

            InitParametersWhiteList();
            _request = new FakeHttpRequest(request, server, userPrincipal);
            _response = response;
            Server = server;

            InitRequestContext();
        }

        /// <summary>
        /// Copies the referrer, IP address, client and framework versions, and time offset into the
        /// context. A missing or non-string version leaves the context's existing value. A time
        /// offset that fails Int32.TryParse, such as "abc", is ignored. A value like "-60" is
        /// stored as -60.
        /// </summary>
        private void InitRequestContext()
        {
            if (_request.UrlReferrer != null)
            {
                _context.UrlReferrer = _request.UrlReferrer.AbsoluteUri;
            }

            _context.IpAddress = _request.RemoteIPAddress;

            if (_request.Contains(ParamAppVersion) && _request.IsString(ParamAppVersion))
            {
                _context.ClientApplicationVersion = _request[ParamAppVersion].ToString();
            }

            if (_request.Contains(ParamAjaxApiVersion) && _request.IsString(ParamAjaxApiVersion))
            {
                _context.AjaxFrameworkVersion = _request[ParamAjaxApiVersion].ToString();
            }

            if (!_request.Contains(ParamTimeOffset))
            {
                return;
            }

            int clientTimeOffset;
            if (Int32.TryParse(_request[ParamTimeOffset].ToString(), out clientTimeOffset))
            {
                _context.ClientTimeOffset = clientTimeOffset;
            }
        }

        /// <summary>
        /// Builds the whitelist only when _parametersWhiteList is still null. It uses reflection
        /// over non-public static fields of the runtime type, including inherited ones through
        /// FlattenHierarchy. Only const fields (literal and not init-only) whose names start with
        /// "Param" are kept, mapping each constant's value to its field name.
        /// </summary>
        private void InitParametersWhiteList()
        {
            if (_parametersWhiteList != null)
            {
                return;
            }
            _parametersWhiteList = new Hashtable();
            System.Reflection.FieldInfo[] fis = GetType().GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
            foreach (System.Reflection.FieldInfo fi in fis)
            {
                // Literal fields are compile-time constants. The IsInitOnly test excludes static
                // readonly fields, even when their names also start with "Param".
                if (fi.IsLiteral && !fi.IsInitOnly && fi.Name.StartsWith("Param"))
                {
                    String value = fi.GetValue(null).ToString();
                    
                    // When two constants share a value, the first one found keeps the entry.
                    // Without this check, Hashtable.Add would throw on the duplicate key.
                    if (!_parametersWhiteList.ContainsKey(value))
                    {
                        _parametersWhiteList.Add(value, fi.Name);
                    }
                }
            }
        }

        public String ContentType { get; private set; }

        public String Output { get; private set; }

        public List<string> RemovableCookies { get; private set; }

        #region Contacts list
        /// <summary>
        /// Serializes the contact collection for the current context and always reports success,
        /// with no error path in this method.
        /// </summary>
        private bool ExecuteGetContacts()
        {
            IUserContactCollection col = SyvonixVistaCmn.User.UserFactory.GetUserContactCollection(_context);

            SetSuccessOutput(col.ToJSON(), false);
            return true;
        }
        #endregion

        #region IFrame HTML

        /// <summary>
        /// load an HTML webpage into the Child iFrame, passing in the "window" object from the iFrame element to allow a direct, client-side communication from the Child iFrame without the constraints of "same-domain" policy
        /// </summary>
        /// <returns></returns>
        private bool ExecuteCreateIFrame()
        {
            // Builds the HTML page itself and replaces Output with it, instead of producing JSON.
            // A missing or empty id produces a page whose only script is an alert.
            StringBuilder myOutput = new StringBuilder();
            myOutput.AppendLine("<!doctype html>");
            myOutput.AppendLine("<head><title>SyvonixVista IFrame</title></head>");
            myOutput.AppendLine("<body>");

            if (!_request.Contains(ParamId) || String.IsNullOrEmpty(_request[ParamId].ToString()))
            {
                myOutput.AppendLine("<script type=\"text/javascript\">alert('Expected `id` parameter for the syvonixVista.createIFrame(); method');</script>");
            }
            else
            {
                // JavaScriptStringEncode escapes quotes and backslashes, so the id can be placed
                // inside the single-quoted string literals of the generated script without ending
                // them early.
                String id = HttpUtility.JavaScriptStringEncode(_request[ParamId].ToString());
                /*Hack! Create a fake FORM in the HTML, because the browser automatically switches from POST method to GET method when redirect is detected!!!! */
                myOutput.AppendLine("<form action=\"AjaxEmbedHandler.aspx\" method=\"post\" enctype=\"multipart/form-data\">");
                // The form is emitted with no fields and closed at once. Only its action and
                // method are present in the page.
                myOutput.AppendLine("</form>");

                myOutput.AppendLine("<script type=\"text/javascript\">");
                myOutput.AppendLine("(function onSyvonixVistaIFrameLoad(){");
                myOutput.AppendLine("  var parent = window.parent, syvonixVista;");
                // Prefers an AMD module named syvonixVista when the parent window exposes
                // define.amd and require. A require call that throws leaves the variable null, and
                // the code then falls back to the parent's global object.
                myOutput.AppendLine("  if (typeof parent.define === 'function' && parent.define.amd && typeof parent.require === 'function') {");
                myOutput.AppendLine("    try {");
                myOutput.AppendLine("      syvonixVista = parent.require('syvonixVista');");
                myOutput.AppendLine("    } catch (ex) {");
                myOutput.AppendLine("      syvonixVista = null;");
                myOutput.AppendLine("    }");
                myOutput.AppendLine("  }");
                myOutput.AppendLine("  if (!syvonixVista && parent.syvonixVista) {");
                myOutput.AppendLine("     syvonixVista = parent.syvonixVista;");
                myOutput.AppendLine("  }");
                myOutput.AppendLine("  if (!syvonixVista) {");
                myOutput.AppendLine("     alert('Could not find `syvonixVista` from the SyvonixVista iFrame `" + id + "`');");
                myOutput.AppendLine("     return;");
                myOutput.AppendLine("  }");
                myOutput.AppendLine("  if (!syvonixVista.iFrames) {");
                myOutput.AppendLine("     alert('Could not find `syvonixVista.iFrames` from the SyvonixVista iFrame `" + id + "`');");
                myOutput.AppendLine("     return;");
                myOutput.AppendLine("  }");
                myOutput.AppendLine("  if (!syvonixVista.iFrames['" + id + "']) {");
                // The doubled backslash in C# emits \' into the script, so the quotes around the
                // id inside the alert text do not end the JavaScript string.
                myOutput.AppendLine("     alert('Could not find `syvonixVista.iFrames[\\'" + id + "\\']` from the SyvonixVista iFrame `" + id + "`');");
                myOutput.AppendLine("     return;");
                myOutput.AppendLine("  }");
                // The final step hands this iframe's window to the matching entry in the parent's
                // iFrames map. It runs only after the object, the map and the entry have each been
                // checked to exist.
                myOutput.AppendLine("  syvonixVista.iFrames['" + id + "'].setContext(window);");
                myOutput.AppendLine("}());");
                myOutput.AppendLine("</script>");
            }
            
            myOutput.AppendLine("</body>");
            myOutput.AppendLine("</html>");
            Output = myOutput.ToString();
            // The content type is set together with Output, so the response is served as HTML
            // rather than as the handler's usual format.
            ContentType = "text/html";

            return true;
        }

        /// <summary>
        /// Reads the "key" parameter directly by that literal name, encrypts an empty string with
        /// it, and returns the result as JavaScript content.
        /// </summary>
        private bool ExecuteEncryptionAlgorithm()
        {
            var key = _request["key"].ToString();
            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.DecryptedjsonWithMd5Hash);
            Output = engine.Encrypt(string.Empty, key);
            ContentType = "application/x-javascript";
            return true;
        }

        /// <summary>
        /// Expects a value of the form "key-content" with exactly one hyphen. Example: "ab-xyz"
        /// decrypts "xyz" with key "ab". "a-b-c" splits into 3 parts and "-xyz" has an empty key,
        /// so both return an empty string without attempting decryption.
        /// </summary>
        private string Decrypt(string cipher)
        {
            var parts = cipher.Split('-');
            if (parts.Length != 2) return string.Empty;

            var key = parts[0];
            var content = parts[1];
            if (key == string.Empty || content == string.Empty) return string.Empty;

            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.DecryptedjsonWithMd5Hash);
            return engine.Decrypt(content, key);
        }
        #endregion

        public Exception LastException { get; private set; }

        public HttpServerUtility Server { get; private set; }

        #region Responses webservice functions

        /// <summary>
        /// Returns the response list of one closed question. When a profile is given, the question
        /// is found in that profile by key or shortcut. Otherwise the factory looks it up by
        /// shortcut or key. Open questions are rejected with expectedClosedQuestion.
        /// </summary>
        private bool ExecuteGetResponses()
        {
            if (!_request.Contains(ParamQuestion))
            {
                SetException("error.expectedQuestionParam");
                return false;
            }
            String value = _request[ParamQuestion].ToString();

            IQuestion question = null;
            if (_request.Contains(ParamProfile))
            {
                IQuestionCollection output = GetProfile(ParamProfile, String.Empty);
                if (output == null)
                {
                    SetException("error.cannotFoundProfile");
                    return false;
                }
                foreach (IQuestion q in output)
                {
                    // The first question matching either its key or its shortcut wins, and the
                    // search stops there.
                    if (q.Key == value || q.Shortcut == value)
                    {
                        question = q;
                        break;
                    }
                }
            }
            else
            {
                question = QuestionFactory.GetQuestionByShortcutOrKey(_context, _request[ParamQuestion].ToString());
            }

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

            // Response counts are produced only in verbose mode, and the distribution is
            // initialised only in that case.
            JSONQuestionSettings settings = new JSONQuestionSettings(_syvonixScriptAdaptor, false, false, false)
            {
                ShowResponseCount = IsVerbose()
            };
            //This is a trick do not invoke the function  GetResponsesDistribution() directly. We just don't want this perf hit yet!
            if (settings.ShowResponseCount)
            {
                question.InitResponsesDistribution();
            }

            SetSuccessOutput(question.Responses.ToJSON(settings), false);
            return true;
        }
        #endregion

        #region Security

        /// <summary>
        /// Takes SSO data from the SSO key, falling back to the cookie source when that returns
        /// null. The token route succeeds only when both token steps pass. Otherwise the three
        /// portfolio methods are tried in order, stopping at the first success, and Active
        /// Directory is the last resort.
        /// </summary>
        private bool InitAuthentication()
        {
            Hashtable parameters = GetDataFromSSOKey() ?? GetDataFromAzureCookie();
            if (InitWithAuthenticityToken(parameters) && InitWithExplicitAuthenticityToken(parameters))
            {
                return true;
            }

            if (InitWithPortfolioLink() || InitWithPortfolioToken() || InitWithPortfolioItemToken())
            {
                return true;
            }

            return InitWithActiveDirectoryAccount();
        }

        /// <summary>
        /// Takes the token from the request, then overrides it with the SSO token when the SSO data
        /// holds a string token and a numeric expiredAt. An empty result, or the status word
        /// "sessionTimeout", gives an empty success output and returns false. Otherwise it finds
        /// and validates the user, reissues the token and sets the current user.
        /// </summary>
        private bool InitWithAuthenticityToken(Hashtable ssoData)
        {
            if (_request.Contains(ParamAuthenticityToken))
            {
                _authenticityToken = _request[ParamAuthenticityToken].ToString();
            }

            if (ssoData != null)
            {
                bool isValidSSO = ssoData.ContainsKey(ParamAuthenticityToken) && TypeUtil.IsString(ssoData[ParamAuthenticityToken]) &&
                   ssoData.ContainsKey("expiredAt") && TypeUtil.IsNumber(ssoData["expiredAt"]);
                if (isValidSSO)
                {
                    _authenticityToken = ssoData[ParamAuthenticityToken].ToString();
                }
            }

            if (String.IsNullOrEmpty(_authenticityToken))
            {
                _authenticityToken = "requireLogin";
                _explicitAuthenticityToken = String.Empty;
                SetSuccessOutput(String.Empty, false);
                return false;
            }
            if (_authenticityToken == "sessionTimeout")
            {
                SetSuccessOutput(String.Empty, false);
                return false;
            }

            var myUser = FindByAuthenticityToken(_authenticityToken);
            if (myUser == null)
            {
                SetException("error.invalidAuthenticityToken", ExceptionLevel.InvalidAuthenticityToken);
                return false;
            }

            if (!ValidateUser(myUser))
            {
                return false;
            }

            // A new GUID goes into every reissued token, so the value returned to the client
            // changes on each successful call, even for the same user and session.
            _authenticityToken = EncryptAuthenticityToken(myUser);
            if (_authenticityToken == string.Empty)
            {
                SetException("error.invalidAuthenticityToken", ExceptionLevel.InvalidAuthenticityToken);
                return false;
            }

            _context.SetCurrentUser(myUser);

            return true;
        }

        /// <summary>
        /// Accepts either an encrypted session token or a raw user token. When Hybrid decryption
        /// with the host application name yields text, that text is read as
        /// "guid|userToken|sessionId". Example: "g|T|S" looks up T and adopts S as the session id,
        /// but only if the context has none yet. With fewer than 2 parts, the lookup uses an empty
        /// token. When decryption yields nothing, the raw value is looked up directly.
        /// </summary>
        private IUser FindByAuthenticityToken(string authenticityToken)
        {
            var authenticityTokenToFind = authenticityToken;
            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid);
            var decryptedData = engine.Decrypt(authenticityToken, SyvonixVistaCmnApi.HostApplication.Name);
            if (decryptedData != string.Empty)
            {
                var parts = decryptedData.Split('|');
                authenticityTokenToFind = parts.Length < 2 ? "" : parts[1];
                if (_context.SessionId == string.Empty && parts.Length > 2)
                {
                    _context.SessionId = parts[2];
                }
            }
            return UserFactory.FindByAuthenticityToken(_context, authenticityTokenToFind);
        }

        /// <summary>
        /// Builds the "guid|userToken|sessionId" string that FindByAuthenticityToken splits apart,
        /// and encrypts it with the host application name. When the context has no session id, a
        /// new one is created first, so every token carries a session.
        /// </summary>
        private string EncryptAuthenticityToken(IUser user)
        {
            if (user == null)
            {
                return string.Empty;
            }

            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid);
            // Pipes are removed from the generated GUIDs so they cannot add separators. The user's
            // own token is inserted unchanged.
            var token = Guid.NewGuid().ToString().Replace("|", string.Empty);
            if (_context.SessionId == string.Empty)
            {
                _context.SessionId = Guid.NewGuid().ToString().Replace("|", string.Empty);
            }
            var plainText = token + "|" + user.AuthenticityToken + "|" + _context.SessionId;
            return engine.Encrypt(plainText, SyvonixVistaCmnApi.HostApplication.Name);
        }

        /// <summary>
        /// Decides how the session is authenticated. With neither an explicit token nor SSO data,
        /// it uses host-application authentication and returns true. With only SSO data, that data
        /// takes the explicit token's place and isExplicitTokenEmpty records it. The token inside
        /// the data must match the current user's. For one client application name, session and
        /// expiry rules also apply. On success, a fresh explicit token is issued.
        /// </summary>
        private bool InitWithExplicitAuthenticityToken(Hashtable ssoData = null)
        {
            var parameters = GetDataFromExplicitAuthenticityToken();
            var isExplicitTokenEmpty = false;
            if (parameters == null && ssoData == null)
            {
                _explicitAuthenticityToken = string.Empty;
                _context.Authentication = AuthenticationType.HostApplication;
                return true;
            }
            if (parameters == null)
            {
                parameters = ssoData;
                isExplicitTokenEmpty = true;
            }

            // The ?. turns a missing token into null, which never equals a non-null user token. An
            // explicit-token mismatch is then rechecked against the SSO token, when one exists.
            var isTokensDifferent = parameters[ParamAuthenticityToken]?.ToString() != _context.User.AuthenticityToken;
            if (isTokensDifferent && ssoData != null)
            {
                isTokensDifferent = ssoData[ParamAuthenticityToken]?.ToString() != _context.User.AuthenticityToken;
            }
            // On a mismatch that came from SSO data alone, the client is told to log in again. A
            // mismatched explicit token is simply dropped, and the caller keeps the
            // host-application authentication.
            if (isTokensDifferent)
            {
                if (isExplicitTokenEmpty)
                {
                    _authenticityToken = "requireLogin";
                    _explicitAuthenticityToken = String.Empty;
                    SetSuccessOutput(String.Empty, false);
                    return false;
                }
                _explicitAuthenticityToken = string.Empty;
                _context.Authentication = AuthenticationType.HostApplication;
                return true;
            }

            // Only the application name compared here, after lowercasing, gets session-concurrency
            // and expiry checks. Every other client goes straight to issuing the explicit token.
            var applicationName = _context.ClientApplicationName.ToLowerInvariant();
            if (applicationName == "askiavista")
            {
                if (isExplicitTokenEmpty)
                {
                    // An SSO-only entry records this session as the user's latest one. The check
                    // below then passes for this session and fails for earlier sessions that
                    // present their own tokens.
                    _context.User.SaveLastSessionId(_context.SessionId);
                }
                // When concurrent sessions are disabled, any session other than the last recorded
                // one is disconnected.
                if (_context.User.IsConcurrentSessionsDisabled() && _context.User.LastSessionId != _context.SessionId)
                {
                    _authenticityToken = "sessionDisconnected";
                    _explicitAuthenticityToken = String.Empty;
                    SetSuccessOutput(String.Empty, false);
                    return false;
                }
                // expiredAt is an OA date, and zero or below means no expiry. Example: an
                // expiredAt of 45000.25 (six hours into that day) checked at 45000.3 has passed,
                // so the session times out.
                if (IsNumber(parameters["expiredAt"]))
                {
                    var expiredAt = (double)parameters["expiredAt"];
                    if (expiredAt > 0.0)
                    {
                        if (DateTime.Now.ToOADate() > expiredAt)
                        {
                            _authenticityToken = "sessionTimeout";
                            // Even on timeout, an SSO-only entry still issues a new explicit token
                            // and sets the authentication type from whether that token came out
                            // non-empty.
                            if (isExplicitTokenEmpty)
                            {
                                _explicitAuthenticityToken = EncryptExplicitAuthenticityToken(_context.User);
                                _context.Authentication = _explicitAuthenticityToken != string.Empty ? AuthenticationType.SingleSignOn : AuthenticationType.HostApplication;
                            }
                            SetSuccessOutput(String.Empty, false);
                            return false;
                        }
                    }
                }
            }

            // Reached when the tokens match and no rule above stopped the call. A non-empty new
            // explicit token marks the session as single sign-on, and an empty one falls back to
            // host-application authentication.
            _explicitAuthenticityToken = EncryptExplicitAuthenticityToken(_context.User);
            _context.Authentication = _explicitAuthenticityToken != string.Empty ? AuthenticationType.SingleSignOn : AuthenticationType.HostApplication;
            return true;
        }

        /// <summary>
        /// Returns null without an error when the explicit-token parameter is absent or empty. When
        /// it is present but fails decryption, JSON decoding, the hash check, or the required token
        /// and expiredAt keys, it sets invalidAuthenticityToken and returns null. The caller then
        /// proceeds as if no explicit token had been sent.
        /// </summary>
        private Hashtable GetDataFromExplicitAuthenticityToken()
        {
            if (!_request.Contains(ParamExplicitAuthenticityToken))
            {
                return null;
            }

            // The raw token is kept in the field. EncryptExplicitAuthenticityToken may hand it
            // back unchanged later in the same request.
            _explicitAuthenticityToken = _request[ParamExplicitAuthenticityToken].ToString();
            if (_explicitAuthenticityToken == string.Empty)
            {
                return null;
            }

            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid);
            var jsonData = engine.Decrypt(_explicitAuthenticityToken, ExplicitTokenSecretKey);
            if (string.IsNullOrEmpty(jsonData))
            {
                SetException("error.invalidAuthenticityToken");
                return null;
            }

            var result = JSON.JsonDecode(jsonData);
            if (result == null) { SetException("error.invalidAuthenticityToken"); return null; }

            if (!IsHash(result)) { SetException("error.invalidAuthenticityToken"); return null; }

            Hashtable parameters = (Hashtable)result;
            if (!parameters.ContainsKey(ParamAuthenticityToken) || !parameters.ContainsKey("expiredAt")) { SetException("error.invalidAuthenticityToken"); return null; }
            return parameters;
        }

        /// <summary>
        /// When the request carries an explicit token and the timer parameter, the existing token
        /// is returned as is, so its expiry is not extended. Otherwise it records session activity
        /// where concurrency rules apply, computes a new expiry, and encrypts a fresh payload
        /// holding a GUID, the expiry and the user's token.
        /// </summary>
        private string EncryptExplicitAuthenticityToken(IUser user)
        {
            if (_explicitAuthenticityToken != String.Empty && _request.Contains(ParamTimer))
            {
                return _explicitAuthenticityToken;
            }

            var applicationName = _context.ClientApplicationName.ToLowerInvariant();
            if (applicationName == "askiavista" && user.IsConcurrentSessionsDisabled() && user.LastSessionId == _context.SessionId)
            {
                user.SaveLastSessionActivity();
            }

            var appSettings = AppSettings.GetInstance();
            var value = appSettings[AppSettings.eAJAXKey.SingleSignOnExpiration];
            // The value -1 turns expiry off. It stays in place when the setting is not numeric or
            // not positive, and the expiry check only acts on positive values.
            var extraMinutes = -1; // disable SSO expiration
            if (MathUsefull.IsNumber(value))
            {
                extraMinutes = Converter.ToInt(value);
            }
            var expiredAt = -1.0;
            if (extraMinutes > 0)
            {

                var final = DateTime.Now;
                final = final.AddMinutes(extraMinutes);
                // Example: a setting of 30 adds 30/1440 ≈ 0.0208 days to the current OA date.
                expiredAt = final.ToOADate();
            }

            var myHash = new Hashtable {
                {"guid", Guid.NewGuid().ToString()},
                {"expiredAt", expiredAt},
                {ParamAuthenticityToken, user.AuthenticityToken}
            };
            var jsonData = JSON.JsonEncode(myHash);
            jsonData = jsonData.Replace("{", "{{").Replace("}", "}}");
            var engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.Hybrid);
            return engine.Encrypt(jsonData, ExplicitTokenSecretKey);
        }

        #endregion    
    }
}
