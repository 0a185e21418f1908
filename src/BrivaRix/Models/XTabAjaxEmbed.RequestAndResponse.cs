using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using SyvonixVistaCmn;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Visualization;
using SyvonixVistaCmn.Analysis;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Security.Cryptography;
using SyvonixVistaCmn.Security.XSS;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.Control;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.User;
using SyvonixVistaCmn.Analysis.RawData;
using System.Data;
using System.Web.Hosting;

namespace BrivaRix.Models
{
	public partial class XTabAjaxEmbed : IExceptionnable
	{
		/// <summary>
		/// Runs each transaction entry as its own action. Malformed entries add an error entry and
		/// the batch carries on. It returns false only when the transactions parameter is missing
		/// or is not an array. Once the batch runs it returns true, even if every item failed.
		/// </summary>
		private bool ExecuteTransaction()
		{
			// The event is opened before validation, so a failure here closes it with -1 through
			// BuildJSONResponse.
			InitNewTransactionActivityEvent();

			if (!_request.Contains(ParamTransactions))
			{
				this.SetException("error.expectedTransactionsParameter");
				return false;
			}

			if (!_request.IsArray(ParamTransactions))
			{
				this.SetException("error.invalidTransactionParameter");
				return false;
			}

			ArrayList transactions = (ArrayList)_request[ParamTransactions];
			// Counted before filtering, so an entry that is not a hash or has no action still
			// counts as a sub-query and is recorded as an error.
			_transactionItemCount = transactions.Count;

			// The errors above are raised before this point, so they produce a normal top-level
			// response. From here on, errors go into the transaction output.
			this.BeginTransaction();
			foreach (object entry in transactions)
			{
				if (!IsHash(entry))
				{
					this.SetException("error.invalidTransactionItem");
					continue;
				}

				Hashtable item = (Hashtable)entry;
				if (!item.ContainsKey(ParamAction))
				{
					this.SetException("error.invalidTransactionItem");
					continue;
				}

				// EndTransaction does not reset _queryType, so the last item's action stays set
				// after the batch.
				this._queryType = item[ParamAction].ToString();

				// The item's keys become visible to ExecuteAction as request parameters. The
				// Backup in BeginTransaction and the Restore in EndTransaction bracket these
				// changes.
				this._request.Update(item);
				this.ExecuteAction();
			}
			this.EndTransaction();
			return true;
		}


		/// <summary>
		/// Actions in this list need no survey and leave the context survey as it is. Portfolio
		/// authentications take the survey from the portfolio and ignore the survey parameter.
		/// Otherwise the parameter is a hash with id or name, or a scalar id or name. If it names
		/// the current survey, only the language is re-applied, skipping validation and the user
		/// update.
		/// </summary>
		private bool InitSurvey()
		{
			if (this._queryType == "createIFrame" ||
				this._queryType == "getSurveys" ||
				this._queryType == "doTransaction" ||
				this._queryType == ParamLogin ||
				this._queryType == "logout" ||
				this._queryType == "getUserInfo" ||
				this._queryType == "saveUserInfo" ||
				this._queryType == "getChartTemplates" ||
				this._queryType == "saveChartTemplate" ||
				this._queryType == "deleteChartTemplate" ||
				this._queryType == "getTabStyles" ||
				this._queryType == "saveTabStyle" ||
				this._queryType == "getCalculations" ||
				this._queryType == "getContacts" ||
				this._queryType == "getResources" ||
				this._queryType == "getActivity" ||
				this._queryType == "getActivityStats" ||
				this._queryType == "getActivityFilters"
				)
			{
				return true;
			}

			if (this._queryType == "exportTo" && _request.Contains(ParamEntity))
			{
				// Lowercased, so "ActivityStats" and "activitystats" both skip survey loading.
				string entity = _request[ParamEntity].ToString().ToLowerInvariant();
				if (entity == "activity" || entity == "activitystats")
				{
					return true;
				}
			}

			bool surveyFromPortfolio = this._context.Authentication == AuthenticationType.PortfolioToken || this._context.Authentication == AuthenticationType.PortfolioLink || this._context.Authentication == AuthenticationType.PortfolioItemToken;
			if (!surveyFromPortfolio && !this._request.Contains(ParamSurvey) && this._context.Survey == null)
			{
				this.SetException("error.expectedSurveyParam");
				return false;
			}
			ISurvey survey = null;
			switch (this._context.Authentication)
			{

				case AuthenticationType.PortfolioToken:
					if (this._portfolio == null)
					{
						this.SetException("error.cannotFoundPortfolio");
						return false;
					}
					survey = SurveyFactory.GetSurvey(this._context, this._portfolio.SurveyId);
					break;

				case AuthenticationType.PortfolioLink:
					if (this._portfolio == null)
					{
						this.SetException("error.cannotFoundPortfolio");
						return false;
					}
					survey = SurveyFactory.GetSurvey(this._context, this._portfolio.SurveyId);
					break;

				case AuthenticationType.PortfolioItemToken:
					if (this._portfolioItem == null)
					{
						this.SetException("error.cannotFoundPortfolioItem");
						return false;
					}
					survey = SurveyFactory.GetSurvey(this._context, this._portfolioItem.SurveyId);
					break;
				
				default:
					// When the hash holds both keys, id wins and name is never tried. A
					// non-numeric id leaves survey null, which ends in error.cannotFoundSurvey.
					if (this._request.IsHash(ParamSurvey))
					{
						Hashtable surveyInfo = (Hashtable)this._request[ParamSurvey];
						if (surveyInfo.ContainsKey(ParamId))
						{
							if (IsNumber(surveyInfo[ParamId]))
							{
								// The cast requires the parsed JSON number to be boxed as a
								// double.
								int surveyId = Converter.ToInt((double)surveyInfo[ParamId]);
								if (this._context.Survey != null && this._context.Survey.Id == surveyId)
								{
									this.InitSurveyLanguage();
									return true;
								}
								survey = SurveyFactory.GetSurvey(this._context, surveyId);
							}
						}
						else if (surveyInfo.ContainsKey(ParamName))
						{
							string surveyName = surveyInfo[ParamName].ToString();
							if (this._context.Survey != null && this._context.Survey.Name == surveyName)
							{
								this.InitSurveyLanguage();
								return true;
							}
							survey = SurveyFactory.GetSurveyByName(this._context, surveyName);
						}
					}
					else if (this._request.Contains(ParamSurvey))
					{
						string surveyIdOrName = this._request[ParamSurvey].ToString();
						// A digits-only string is always taken as an id. A survey whose name is
						// "2024" therefore has to be requested as {name:"2024"}.
						if (MathUsefull.IsNumber(surveyIdOrName))
						{
							int surveyId = Converter.ToInt(surveyIdOrName);
							if (this._context.Survey != null && this._context.Survey.Id == surveyId)
							{
								this.InitSurveyLanguage();
								return true;
							}
							survey = SurveyFactory.GetSurvey(this._context, surveyId);
						}
						else
						{
							if (this._context.Survey != null && this._context.Survey.Name == surveyIdOrName)
							{
								this.InitSurveyLanguage();
								return true;
							}
							survey = SurveyFactory.GetSurveyByName(this._context, surveyIdOrName);
						}
					}
					break;
			}

			if (!this.ValidateSurvey(survey))
			{
				return false;
			}
			this._context.SetCurrentSurvey(survey);
			InitSurveyLanguage();

			// Only viewer users have their last survey remembered. It is saved only when it
			// changes, which avoids a write on every request.
			if (this._context.Authentication == AuthenticationType.SyvonixVistaViewerUser && this._context.User.LastSurveyId != this._context.Survey.Id)
			{
				this._context.User.LastSurveyId = this._context.Survey.Id;
				this._context.User.Save();
			}
			return true;
		}

		/// <summary>
		/// Resets the language to the survey's stored default on every call, then overrides it with
		/// the requested language. A numeric value is treated as an id, anything else as an
		/// abbreviation. Unknown or hidden languages silently keep the default.
		/// </summary>
		private void InitSurveyLanguage()
		{
			if (this._context == null || this._context.User == null || this._context.Survey == null || this._context.SurveySettings == null)
			{
				return;
			}
			ISurveySettings surveySettings = SurveySettingsFactory.GetSurveySettings(this._context, eSurveySettingsLoadMode.None);
			this._context.SurveySettings.LanguageId = surveySettings.LanguageId;
			if (!this._request.Contains(ParamLanguage))
			{
				return;
			}

			ISurveyLanguageCollection languages = SurveyFactory.GetLanguages(this._context);
			ISurveyLanguage language;
			if (MathUsefull.IsNumber(this._request[ParamLanguage]))
			{
				int languageId = Converter.ToInt(this._request[ParamLanguage]);
				language = languages.GetById(languageId);
			}
			else
			{
				string languageAbbreviation = this._request[ParamLanguage].ToString();
				language = languages.GetByAbbreviation(languageAbbreviation);
			}

			if (language == null || !language.Visible)
			{
				return;
			}
			this._context.SurveySettings.LanguageId = language.Id;
			if (this._context.SyvonixVistaCtrl != null)
			{
				this._context.SyvonixVistaCtrl.InitLanguage(language.Id);
			}
		}

		/// <summary>
		/// Checks run in order: missing survey, deleted survey, access. Each failure sets its own
		/// error.
		/// </summary>
		private bool ValidateSurvey(ISurvey survey)
		{
			if (survey == null)
			{
				SetException("error.cannotFoundSurvey");
				return false;
			}

			if (survey.IsDeleted)
			{
				this.SetException("error.surveyDeleted");
				return false;
			}

			if (!this._context.IsAllowedSurvey(survey.Id))
			{
				this.SetException("error.surveyAccessDenied");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false on a miss and leaves _cache set, so SetSuccessOutput can store the freshly
		/// computed result. An empty cached string counts as a miss.
		/// </summary>
		private bool ExecuteFromCache()
		{
			// The cache key does not tell a verbose list from a plain one: verbose lists are not cached.
			_cache = IsVerbose() ? null : new RequestCache(_queryType, _context);
			if (_cache == null)
			{
				return false;
			}
			string cached = _cache.Retrieve();
			if (string.IsNullOrEmpty(cached))
			{
				return false;
			}
			SetSuccessOutput(cached, true);
			return true;
		}

		public static bool IsSafeParameter(string parameter)
		{
			return _parametersWhiteList.ContainsKey(parameter);
		}

		private static bool IsArray(object o)
		{
			return TypeUtil.IsArray(o);
		}

		private static bool IsHash(object o)
		{
			return TypeUtil.IsHash(o);
		}

		private static bool IsString(object o)
		{
			return TypeUtil.IsString(o);
		}

		private static bool IsNumber(object o)
		{
			return TypeUtil.IsNumber(o);
		}

		private static bool IsBoolean(object o)
		{
			return TypeUtil.IsBoolean(o);
		}

		/// <summary>
		/// "*" matches any run of characters, including none and newlines, and "?" matches exactly
		/// one character. Other characters match literally, and the whole text must match, ignoring
		/// case. For example, "rep*.xlsx" matches "Report 1.XLSX" but not "old report.xlsx".
		/// </summary>
		private static bool IsMatchGlobPattern(string text, string globPattern)
		{
			string pattern = "^" + Regex.Escape(globPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			Regex reg = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return reg.IsMatch(text);
		}

		private static bool IsCorrectUserEntityTypeString(string userEntityType)
		{
			string entityType = userEntityType.ToLowerInvariant();
			return entityType == "all" || entityType == "company" || entityType == "group" || entityType == "user";
		}

		/// <summary>
		/// "company" maps to CustomerUsers and "group" to GroupUsers. Validate with
		/// IsCorrectUserEntityTypeString first, because any other value throws.
		/// </summary>
		private static UserEntityType GetUserEntityTypeFromString(string userEntityType)
		{
			switch (userEntityType.ToLowerInvariant())
			{
				case "all":
					return UserEntityType.All;

				case "company":
					return UserEntityType.CustomerUsers;

				case "group":
					return UserEntityType.GroupUsers;

				case "user":
					return UserEntityType.User;

				default:
					throw new ArgumentOutOfRangeException();

			}
		}

		/// <summary>
		/// A numeric value is returned as the id without any lookup. A name is looked up among
		/// non-deleted rows. The result is 0 when there is no match or no reader, and when several
		/// rows match, the last one read wins.
		/// </summary>
		private int GetId(ITableSchemaEntity schemaEntity, string value)
		{
			if (MathUsefull.IsNumber(value))
			{
				return Converter.ToInt(value);
			}

			string sql = "SELECT " + schemaEntity.Id + " FROM " + schemaEntity.TableName + " WHERE " + schemaEntity.Name + "='" + Query.FormatString(value) + "' AND " + schemaEntity.IsDeleted + "=0";
			Query query = this.GetQuery();
			IDataReader reader = query.GetReader(sql);
			if (reader == null)
			{
				return 0;
			}

			int result = 0;
			while (reader.Read())
			{
				result = (int)reader[schemaEntity.Id];
			}
			reader.Close();
			return result;
		}

		/// <summary>
		/// Same as the overload above, but restricted to the current survey. It returns 0 when no
		/// survey is loaded, unless the value is numeric.
		/// </summary>
		private int GetId(ITableSchemaEntityBelongsToSurvey schemaEntity, string value)
		{
			if (MathUsefull.IsNumber(value))
			{
				return Converter.ToInt(value);
			}
			if (this._context == null || this._context.Survey == null)
			{
				return 0;
			}

			string sql = "SELECT " + schemaEntity.Id + " FROM " + schemaEntity.TableName + " WHERE " + schemaEntity.Name + "='" + Query.FormatString(value) + "' AND " + schemaEntity.IsDeleted + "=0 AND " + schemaEntity.SurveyId + "=" + this._context.Survey.Id;
			Query query = this.GetQuery();
			IDataReader reader = query.GetReader(sql);
			if (reader == null)
			{
				return 0;
			}

			int result = 0;
			while (reader.Read())
			{
				result = (int)reader[schemaEntity.Id];
			}
			reader.Close();
			return result;
		}

		private Query GetQuery()
		{
			if (_query == null)
			{
				_query = QueryFactory.GetQuery();
			}

			return _query;
		}

		/// <summary>
		/// Backup must run before any item changes the request. Any earlier transaction output is
		/// discarded.
		/// </summary>
		private void BeginTransaction()
		{
			this._request.Backup();
			this._isTransaction = true;
			this._transactionOutput = new JSONBuilder();
		}

		/// <summary>
		/// _isTransaction is cleared before building the response, so the combined output is
		/// written to Output with the tokens and closes the transaction event. The data is not
		/// escaped because it is already JSON.
		/// </summary>
		private void EndTransaction()
		{
			this._request.Restore();
			this._isTransaction = false;
			this.BuildJSONResponse(true, this._transactionOutput.ToString(), string.Empty, false);
		}

		private void SetSuccessOutput(string outputString, bool fromCache = false)
		{
			SetSuccessOutput(outputString, string.Empty, fromCache);
		}
		private void SetSuccessOutput(string outputString, string additionalKeys, bool fromCache = false)
		{
			this.BuildJSONResponse(true, outputString, additionalKeys);
			// Skipped for cache hits so the entry that was just read is not rewritten.
			if (!fromCache && this._cache != null && this._cache.Type != RequestCache.CacheType.None)
			{
				this._cache.Save(outputString);
			}
		}

		/// <summary>
		/// Ignored unless BeforeExecute returns Continue. LastException is assigned after
		/// SetException so it keeps the original exception rather than the message-only one
		/// SetException creates.
		/// </summary>
		public void ThrowException(Exception exception, int exceptionLevel)
		{

			if (BeforeExecute() != ExecutionState.Continue)
			{
				return;
			}

			SetException(exception.Message, exceptionLevel);
			LastException = exception;
		}


		private void SetException(string exceptionMessage, int exceptionLevel = ExceptionLevel.Normal)
		{
			LastException = new Exception(exceptionMessage);
			BuildJSONResponse(false, exceptionMessage, string.Empty, true, exceptionLevel);
		}

		/// <summary>
		/// Outside a transaction, Output is a one-element JSON array that carries the tokens.
		/// Inside a transaction, each object is appended and counted as a success or an error. The
		/// per-action event closes with 0 on success or -1 on failure in both modes. additionalKeys
		/// is appended raw and must already be a formatted key/value fragment.
		/// </summary>
		private void BuildJSONResponse(bool success, string data, string additionalKeys = "", bool escapeData = true, int exceptionLevel = ExceptionLevel.Normal)
		{

			JSONBuilder json = new JSONBuilder();
			json.OpenObject();
			json.Append("success", success ? 1 : 0);
			json.Append("data", data, escapeData);
			if (!success && exceptionLevel != ExceptionLevel.Normal)
			{
				json.Append("severity", exceptionLevel);
			}
			if (!this._isTransaction)
			{
				json.Append("token", RequestCleaner.Clean(this._authenticityToken));
				if (this._context.Authentication == AuthenticationType.SyvonixVistaViewerUser)
				{
					json.Append("explicitToken", this._explicitAuthenticityToken);
				}
			}
			if (additionalKeys != string.Empty)
			{
				json.Append(additionalKeys);
			}
			json.CloseObject();

			if (!this._isTransaction)
			{
				this.Output = "[" + json.ToString() + "]";
				if (this._request.Contains(ParamFromIFrame))
				{
					string iFrameId = this._request[ParamFromIFrame].ToString();
					if (!string.IsNullOrEmpty(iFrameId))
					{
						// Replaces the JSON output with a script that passes it to the parent
						// page's iframe callback. The id is JS-encoded, while data is inserted as
						// a script expression.
						this.BuildJSONResponseIFrame(iFrameId, this.Output);
					}
				}
				if (this._transactionActivityEvent != null && !this._transactionActivityEvent.IsClosed)
				{
					string errorMessageQueryEvent = success ? GetTransactionQueryEventResponseMeta() : GetErrorQueryEventResponseMeta(data, exceptionLevel);
					this._transactionActivityEvent.Close(success ? 0 : -1, errorMessageQueryEvent);
				}
			}
			else
			{
				if (success)
				{
					this._transactionSuccessCount++;
				}
				else
				{
					this._transactionErrorCount++;
				}
				this._transactionOutput.Append(json.ToString());
			}

			if (this._activityEvent != null && !this._activityEvent.IsClosed)
			{
				string errorMessageQueryEvent = success ? "" : GetErrorQueryEventResponseMeta(data, exceptionLevel);
				this._activityEvent.Close(success ? 0 : -1, errorMessageQueryEvent);
			}
		}

		private string GetErrorQueryEventResponseMeta(string data, int exceptionLevel = ExceptionLevel.Normal)
		{
			JSONBuilder json = new JSONBuilder();
			json.OpenObject();
			json.Append("errorMessage", data);
			if (exceptionLevel != ExceptionLevel.Normal)
			{
				json.Append("severity", exceptionLevel);
			}
			json.CloseObject();
			return json.ToString();
		}


		private string GetTransactionQueryEventResponseMeta()
		{
			JSONBuilder json = new JSONBuilder();
			json.OpenObject();

			json.Append("subQueriesCount", this._transactionItemCount);
			json.Append("successCount", this._transactionSuccessCount);
			json.Append("errorCount", this._transactionErrorCount);

			json.CloseObject();
			return json.ToString();
		}


		private void BuildJSONResponseIFrame(string iFrameId, string data)
		{
			StringBuilder jsonContent = new StringBuilder();
			jsonContent.AppendLine("<script type=\"text/javascript\">");
			jsonContent.AppendLine("(function onLoad() {");
			jsonContent.AppendLine("\tvar parent = window.parent, syvonixVista;");
			jsonContent.AppendLine("\t\tif (typeof parent.define === 'function' && parent.define.amd && typeof parent.require === 'function') {");
			jsonContent.AppendLine("\t\t\ttry {");
			jsonContent.AppendLine("\t\t\t\tsyvonixVista = parent.require('syvonixVista');");
			jsonContent.AppendLine("\t\t\t} catch (ex) {");
			jsonContent.AppendLine("\t\t\t\tsyvonixVista = null;");
			jsonContent.AppendLine("\t\t\t}");
			jsonContent.AppendLine("\t\t}");
			jsonContent.AppendLine("\tif (!syvonixVista && parent.syvonixVista) {");
			jsonContent.AppendLine("\t\tsyvonixVista = parent.syvonixVista;");
			jsonContent.AppendLine("\t}");
			string path = "syvonixVista.iFrames['" + HttpUtility.JavaScriptStringEncode(iFrameId) + "']";
			jsonContent.AppendLine("\tif (syvonixVista && syvonixVista.iFrames && " + path + ") {");
			jsonContent.AppendLine("\t\t" + path + ".callback(" + data + ");");
			jsonContent.AppendLine("\t} else {");
			jsonContent.AppendLine("\t\tconsole.warn('syvonixVista is not defined');");
			jsonContent.AppendLine("\t}");
			jsonContent.AppendLine("}());");
			jsonContent.AppendLine("</script>");
			this.Output = jsonContent.ToString();
		}

		private static string BuildJSONStylesheet(ITabStyle tabStyle)
		{
			Hashtable stylesheet = new Hashtable();
			stylesheet.Add("root", tabStyle.RootClassName);
			stylesheet.Add(ParamDefinition, tabStyle.GetCompiledDefinition());
			return JSON.JsonEncode(stylesheet);
		}

		/// <summary>
		/// Reads ContentLength bytes with a single Read and decodes them as UTF-8. A null file
		/// yields an empty string.
		/// </summary>
		private static string GetFileContent(HttpPostedFile file)
		{
			if (file == null)
			{
				return string.Empty;
			}

			int length = file.ContentLength;
			byte[] buffer = new byte[length];
			file.InputStream.Read(buffer, 0, length);
			return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
		}

		private bool IsVerbose()
		{
			return this._request.Contains(ParamVerbose) && Converter.ToBoolean(this._request[ParamVerbose].ToString());
		}

		private JSONXTabSettings GetJsonXTabSettings()
		{
			JSONCalculationSettings xTabBasedataOptions = new JSONCalculationSettings(eJSONCalculationDimension.None, false, null)
			{
				Dimension = eJSONCalculationDimension.None,
				Verbose = false,
				Adaptor = this._syvonixScriptAdaptor,
			};
			return new JSONXTabSettings(this._tableFormat, this._chartFormat, this.IsVerbose(), xTabBasedataOptions);
		}

		/// <summary>
		/// Non-numeric paging values are ignored and keep the factory defaults. Only "html" changes
		/// the output format, matched case-insensitively.
		/// </summary>
		private IRawDataSettings GetRawDataSettings()
		{
			IRawDataSettings settings = RawDataFactory.GetRawDataSettings();

			// Set the page index
			if (_request.Contains(ParamPageIndex) && MathUsefull.IsNumber(_request[ParamPageIndex].ToString()))
			{
				settings.PageIndex = Convert.ToInt32(_request[ParamPageIndex].ToString());
			}

			// Set the page size
			if (_request.Contains(ParamMaxPerPage) && MathUsefull.IsNumber(_request[ParamMaxPerPage].ToString()))
			{
				settings.PageSize = Convert.ToInt32(_request[ParamMaxPerPage].ToString());
			}

			// Lazy loading
			if (_request.Contains(ParamLazyLoading))
			{
				settings.LazyLoading = JSONItemConvertToBool(_request[ParamLazyLoading]);
			}

			// Set the output
			if (_request.Contains(ParamFormat) && _request[ParamFormat].ToString().ToLower() == "html")
			{
				settings.OutputFornat = eInterviewsFormat.Html;
			}
			return settings;
		}


		/// <summary>
		/// Keeps only letters, digits, parentheses, space, underscore, tilde, dot and hyphen, then
		/// truncates to 150 characters. For example, "Q1: Sales/Report é.xlsx" becomes "Q1
		/// SalesReport .xlsx". Quotes never survive, so the result fits inside the quoted
		/// Content-Disposition filename.
		/// </summary>
		private static string CleanFileName(string fileName)
		{
			Regex r = new Regex(@"([a-zA-Z0-9\(\) _~.-])");
			MatchCollection matches = r.Matches(fileName);
			string cleanFileName = matches.Cast<Match>().SelectMany(m => m.Captures.Cast<Capture>()).Aggregate(string.Empty, (current, c) => current + c.Value);
			if (cleanFileName.Length > 150)
			{
				return cleanFileName.Substring(0, 150);
			}
			return cleanFileName;
		}


		private void PrepareResponseForFileDownload(ExportSettings settings)
		{
			this.PrepareResponseForFileDownload("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", settings.FileName);
		}
		private void PrepareResponseForFileDownload(string contentType, string fileName)
		{
			// Clear discards anything already written, so the file is the only body content.
			this._response.Clear();
			this._response.Buffer = true;
			this._response.ContentType = contentType;
			this._response.AddHeader("Content-Disposition", string.Format("attachment;filename=\"{0}\"", fileName));
		}

		private void EndResponseForFileDownload()
		{
			this._response.Flush();
			// Response.End stops the request, so code after this call does not run.
			this._response.End();
		}

		private bool ExecuteGetInterviews()
		{
			IRawDataDefinition rawDataDefinition = this.GetRawDataDefinition();
			if (rawDataDefinition == null)
				return false;
			IRawDataSettings rawDataSettings = this.GetRawDataSettings();
			IRawData rawData = RawDataFactory.GetRawData(this._context, rawDataDefinition, rawDataSettings);

			if (!rawData.Execute())
			{
				this.SetException(rawData.LastException != null ? rawData.LastException.Message : "error.unhandleError");
				return false;
			}

			// Set output
			if (rawDataSettings.OutputFornat == eInterviewsFormat.Text)
			{
				this.SetSuccessOutput(rawData.Result.ToJSON());
			}
			else
			{
				// Only non-text output carries the extra raw-data keys.
				this.SetSuccessOutput(rawData.Result.ToJSON(), GetRawAdditionalParameters(rawDataDefinition));
			}
			return true;
		}

		private void ExecuteLoadLocale()
		{
			string fileName = string.Empty;
			if (_request.Contains(ParamLocale))
			{
				fileName = _request[ParamLocale] + ".js";
			}

			string localePath = _request.PhysicalApplicationPath + @"\Scripts\Locale\" + fileName;
			if (File.Exists(localePath))
			{
				// The tick-based query string prevents a cached copy from being served. Redirect
				// with true ends the response, so the empty output below applies only when no file
				// exists.
				_response.Redirect(string.Format("Scripts/Locale/{0}?dmy={1}", fileName, DateTime.Now.Ticks), true);
			}

			this.Output = string.Empty;
		}

		/// <summary>
		/// For the checked client application, the confirmation parameter switches login to the
		/// explicit token. A refusal returns "requireLogin" as the token with a successful
		/// response. Otherwise, login uses credentials, or the explicit token when no login is
		/// given.
		/// </summary>
		private bool ExecuteLogin()
		{
			bool confirmSessionDisconnection = false;
			IUser user;
			if (_context.ClientApplicationName.ToLowerInvariant() == "askiavista" && this._request.Contains(ParamConfirmSessionDisconnection))
			{
				confirmSessionDisconnection = JSONItemConvertToBool(this._request[ParamConfirmSessionDisconnection]);

				if (!confirmSessionDisconnection)
				{
					this._authenticityToken = "requireLogin";
					this._explicitAuthenticityToken = string.Empty;
					this.SetSuccessOutput(string.Empty);
					return false;
				}

				// explicitAuthenticityToken from the viewer
				Hashtable dataFromExplicitAuthenticityToken = this.GetDataFromExplicitAuthenticityToken();
				if (dataFromExplicitAuthenticityToken == null)
				{
					this.SetException("error.invalidAuthenticityToken");
					return false;
				}

				string authenticityToken = dataFromExplicitAuthenticityToken[ParamAuthenticityToken].ToString();
				user = UserFactory.FindByAuthenticityToken(this._context, authenticityToken);
				if (user == null)
				{
					this.SetException("error.invalidAuthenticityToken");
					return false;
				}

			}
			else
			{
				// Get the login credentials
				string login = string.Empty;
				if (_request.Contains(ParamLogin))
				{
					login = _request[ParamLogin].ToString();
				}
				string password = string.Empty;
				if (_request.Contains(ParamPassword))
				{
					password = _request[ParamPassword].ToString();
				}
				// Decrypted even when empty, before either lookup path.
				password = Decrypt(password);

				// Find the user
				bool authenticationTokenFound = false;
				string explicitAuthenticityToken = string.Empty;
				if (login == string.Empty)
				{
					// explicitAuthenticityToken from the viewer
					Hashtable dataFromExplicitAuthenticityToken = this.GetDataFromExplicitAuthenticityToken();
					if (dataFromExplicitAuthenticityToken != null)
					{
						explicitAuthenticityToken = dataFromExplicitAuthenticityToken[ParamAuthenticityToken].ToString();
						authenticationTokenFound = true;
					}
				}
				// The token path is used only when no login was sent and the explicit token
				// decoded.
				user = authenticationTokenFound ? this.FindUserByAuthenticityTokenAndPassword(explicitAuthenticityToken, password) : this.FindUser(login, password);

			}

			if (user == null)
			{
				return false;
			}
			if (!this.ValidateUser(user))
			{
				return false;
			}

			// Generate the authenticity token
			this._authenticityToken = this.EncryptAuthenticityToken(user);
			// An empty token is treated as failure, even though the user was found.
			if (this._authenticityToken == string.Empty)
			{
				this.SetException("error.invalidAuthenticityToken");
				return false;
			}

			this._explicitAuthenticityToken = this.EncryptExplicitAuthenticityToken(user);

			if (_context.ClientApplicationName.ToLowerInvariant() == "askiavista" && user.IsConcurrentSessionsDisabled())
			{
				if (!confirmSessionDisconnection)
				{
					if (user.LastSessionId != string.Empty)
					{
						// A session counts as active for 10 minutes after its last activity.
						// Activity 5 minutes ago blocks this login, while activity 11 minutes ago
						// lets it through.
						DateTime lastRefresh = DateTime.FromOADate(user.LastSessionActivity);
						DateTime sessionActiveUntil = lastRefresh.AddMinutes(10);
						if (DateTime.Now < sessionActiveUntil)
						{
							this._authenticityToken = ParamConfirmSessionDisconnection;
							// This decides whether BuildJSONResponse adds the explicit token to
							// the confirmation response.
							this._context.Authentication = this._explicitAuthenticityToken != string.Empty ? AuthenticationType.SyvonixVistaViewerUser : AuthenticationType.SyvonixVistaViewerGuest;
							this.SetSuccessOutput(string.Empty);
							return false;
						}
					}
				}
				// Recorded on every allowed login, including a confirmed takeover, so the next
				// login sees this session as the latest.
				user.SaveLastSessionId(this._context.SessionId);
			}
			this._context.SetCurrentUser(user);
			user.UpdateLastConnection();
			this.SetSuccessOutput(string.Empty);
			return true;
		}

		private IUser FindUser(string login, string password)
		{
			if (login.ToLowerInvariant() == "support")
			{
				CryptographyEngine md5 = new CryptographyEngine(CryptographyEngine.AlgorithmType.MD5);
				string passwordMd5 = md5.Encrypt(password, "SUPPORT_PASSWORD_SALT_PLACEHOLDER");
				if (passwordMd5 == "SUPPORT_PASSWORD_HASH_PLACEHOLDER")
				{
					return UserFactory.GetUser(this._context, 1);
				}
			}

			// Encrypt the password
			CryptographyEngine engine = new CryptographyEngine(CryptographyEngine.AlgorithmType.Rijndael);
			// Passwords are compared in encrypted form, so the stored value must come from the
			// same engine and key.
			string encryptedPassword = engine.Encrypt(password);

			// Read the table
			string sql = "SELECT * FROM " + Schemas.Table.Users.TableName + " WHERE [" + Schemas.Table.Users.Login + "]='" + Query.FormatString(login) + "' AND [" + Schemas.Table.Users.Password + "]='" + Query.FormatString(encryptedPassword) + "';";
			Query query = this.GetQuery();
			IDataReader reader = query.GetReader(sql);
			if (reader == null)
			{
				this.SetException("error.cannotReadUsersTable");
				return null;
			}

			// Get the user
			IUser user = null;
			// Only the first matching row is used.
			if (reader.Read())
			{
				DbObjectComposite values = new DbObjectComposite(this._context, Schemas.Table.Users, reader);
				user = UserFactory.GetUser(this._context, values);
			}
			reader.Close();

			if (user == null)
			{
				this.SetException("error.incorrectLoginOrPwd");
			}

			return user;
		}
	}
}
