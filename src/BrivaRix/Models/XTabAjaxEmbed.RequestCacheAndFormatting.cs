/*
 * Caches selected lookup query results in a database-backed cache, keeps an editable snapshot of
 * the incoming HTTP request, hands out negative ids, and copies JSON-decoded formatting and option
 * values onto a calculation. RequestCache picks a cache strategy from the query type in its
 * constructor. Retrieve checks authorization, then the collection hash, expiry and stored data.
 * Save stores data under that hash, and both record the hash last seen by the current user.
 * FakeHttpRequest copies request parameters and decodes JSON-looking strings into lists or tables,
 * which the JSON item methods later read as ArrayList, Hashtable and double values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Web;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace BrivaRix.Models
{
	public partial class XTabAjaxEmbed : IExceptionnable
	{
		/// <summary>
		/// Only the presence of a key matters here, not the true value: listed keys skip JSON
		/// decoding in FakeHttpRequest.GetValue and keep the raw value received.
		/// </summary>
		private static readonly Hashtable ParametersAsString = new Hashtable { { "uiPreferences", true } };

		#region Request cache related methods

		#region RequestCache

		/// <summary>
		/// Entries are keyed as object key plus current collection hash, so a change in the
		/// underlying collection produces a new key and an older entry is no longer matched.
		/// </summary>
		private class RequestCache
		{
			public enum CacheType
			{
				None = 0,

				/// <summary>
				///     Cache is hashed with database collection checksum including shared entities.
				/// </summary>
				ChecksumWithShared,

				/// <summary>
				///     Cache is hashed with database custom collection checksum without considering shared entities.
				/// </summary>
				ChecksumCustom,

				/// <summary>
				///     Cache is hashed with survey dependencies like filter, segment, plugin and start/due date.
				/// </summary>
				SurveyDependency
			}

			/// <summary>
			/// None is used for any query type not listed in Init. GetCollectionHashKey then yields
			/// no key, so Retrieve returns empty and Save stores nothing.
			/// </summary>
			public CacheType Type { get; private set; }

			private string _queryType = "";
			private string _currentCollectionHash = "";
			private string _objectKey = "";
			/// <summary>
			/// Passed to DbCache.Save as is; the survey-dependency query types set it to -2.
			/// </summary>
			private int _expiration = -1;
			/// <summary>
			/// Left at 0 when the query type is survey-independent or the context has no survey, so
			/// those entries are stored and read under survey id 0.
			/// </summary>
			private int _cacheSurveyId;

			private string _customChecksumSQL = "";
			private ITableSchemaEntity _schemaEntity;
			private IContext _context;
			private string _authorizationParentKey = "";
			private string _authorizationKey = "";
			private string _permissionKey = "";
			private bool _withoutSurvey;

			public RequestCache(string queryType, IContext context)
			{
				_queryType = queryType;
				_context = context;

				// Surveys, tab styles and chart templates are not scoped to one survey, so they
				// never take the current survey's id.
				if (_queryType != "getSurveys"
					&& _queryType != "getTabStyles"
					&& _queryType != "getChartTemplates"
					&& _context.Survey != null)
				{
					_cacheSurveyId = _context.Survey.Id;
				}
				Init();
			}

			/// <summary>
			/// Each listed query type gets a strategy plus the authorization or permission keys
			/// that Retrieve checks. Unlisted types return early as None with every key left empty.
			/// </summary>
			private void Init()
			{
				switch (_queryType)
				{
					case "getCalculatedQuestions":
						Type = CacheType.ChecksumWithShared;
						_schemaEntity = Schemas.Table.CalculatedQuestions;
						_permissionKey = "calculatedQuestions";
						break;
					case "getSubPopulations":
						Type = CacheType.ChecksumWithShared;
						_schemaEntity = Schemas.Table.SubPopulations;
						_authorizationParentKey = "properties";
						_authorizationKey = "subPopulations";
						break;
					case "getTabStyles":
						Type = CacheType.ChecksumWithShared;
						_schemaEntity = Schemas.Table.TabStyles;
						_withoutSurvey = true;
						_authorizationParentKey = "properties";
						_authorizationKey = "tabStyles";
						break;
					case "getChartTemplates":
						Type = CacheType.ChecksumWithShared;
						_schemaEntity = Schemas.Table.ChartTemplates;
						_withoutSurvey = true;
						_authorizationParentKey = "properties";
						_authorizationKey = "chartTemplates";
						break;
					case "getLevels":
						Type = CacheType.SurveyDependency;
						_objectKey = "looplevel";
						_authorizationParentKey = "properties";
						_authorizationKey = "levels";
						_expiration = -2;
						break;
					case "getWaves":
						Type = CacheType.SurveyDependency;
						_objectKey = "wave";
						_authorizationParentKey = "properties";
						_authorizationKey = ParamWaves;
						_expiration = -2;
						break;
					case "getWeightings":
						Type = CacheType.SurveyDependency;
						_objectKey = ParamWeighting;
						_authorizationParentKey = "properties";
						_authorizationKey = "weightings";
						_expiration = -2;
						break;
					default:
						Type = CacheType.None;
						return;
				}

				// For checksum types the object key is the schema entity's internal name; the
				// explicit object keys above are used only by the survey-dependency types.
				if (_schemaEntity != null) _objectKey = _schemaEntity.InternalEntityName;
			}

			/// <summary>
			/// Returns an empty string for every miss or denial, so callers can treat empty as "not
			/// cached". Access checks run before any cache lookup, so cached data is never returned
			/// to a user who lacks the right.
			/// </summary>
			public string Retrieve()
			{
				// Both keys must be set for this check to run; a context without Authorization
				// counts as denied.
				if (!string.IsNullOrEmpty(_authorizationParentKey) && !string.IsNullOrEmpty(_authorizationKey))
				{
					if (_context.Authorization == null || !_context.Authorization.IsAccessible(_authorizationParentKey, _authorizationKey))
						return "";
				}

				if (!string.IsNullOrEmpty(_permissionKey))
				{
					// A permission level of None denies, as does a missing Authorization.
					if (_context.Authorization == null || _context.Authorization.GetPermission(_permissionKey) == SyvonixVistaCmn.User.Right.Permission.None)
						return "";
				}

				var hash = GetCollectionHashKey();
				if (string.IsNullOrEmpty(hash)) return "";
				// Expiry is tested before reading, so an expired entry is treated as a miss even
				// if data is still stored.
				if (DbCache.IsExpired(_context, hash)) return "";
				var cachedData = DbCache.Retrieve(hash, _cacheSurveyId);
				if (string.IsNullOrEmpty(cachedData)) return "";

				// On a hit the user's recorded hash is updated as well, which can remove that
				// user's previous, now outdated entry.
				RegisterNewUserCollectionHash();
				return cachedData;
			}

			/// <summary>
			/// Nothing is saved when no key can be built, for example for type None or when survey
			/// settings are missing.
			/// </summary>
			public void Save(string data)
			{
				var hash = GetCollectionHashKey();
				if (string.IsNullOrEmpty(hash)) return;

				DbCache.Save(hash, data, _cacheSurveyId, 0, _expiration);
				RegisterNewUserCollectionHash();
			}

			/// <summary>
			/// Returns the configured SQL only when the context has a user, otherwise empty, which
			/// makes GetCustomChecksum return empty.
			/// </summary>
			private string FormatCustomSQLChecksum()
			{
				if (_context.User == null) return "";
				return _customChecksumSQL;
			}

			/// <summary>
			/// Reads the "Checksum" column of the first row only. Returns empty when there is no
			/// SQL, no query object, no reader or no row.
			/// </summary>
			private string GetCustomChecksum()
			{
				var sql = FormatCustomSQLChecksum();
				if (string.IsNullOrEmpty(sql)) return "";

				var queryObject = QueryFactory.GetQuery();
				if (queryObject == null) return "";

				var reader = queryObject.GetReader(sql);
				if (reader == null) return "";

				var checkSum = "";
				if (reader.Read())
				{
					checkSum = reader["Checksum"].ToString();
				}
				reader.Close();

				return checkSum;
			}

			/// <summary>
			/// Also stores the hash in _currentCollectionHash, which RegisterNewUserCollectionHash
			/// reads, so this must run first. Example: object key "wave" and settings hash "abc"
			/// give "wave-abc".
			/// </summary>
			private string GetCollectionHashKey()
			{
				// If the schema entity is unset, Init is run again. If it is still unset, no key
				// is produced.
				if (Type == CacheType.ChecksumWithShared)
				{
					if (_schemaEntity == null)
						Init();
					if (_schemaEntity == null)
						return "";
				}

				switch (Type)
				{
					case CacheType.ChecksumWithShared:
						_currentCollectionHash = DbObjectCollectionBase.GetSharedCollectionCheckSum(_schemaEntity, _context, _withoutSurvey);
						break;
					case CacheType.SurveyDependency:
						// Without survey settings there is nothing to hash, so no key.
						if (_context.SurveySettings == null) return "";
						_currentCollectionHash = _context.SurveySettings.GetCacheHash();
						break;
					case CacheType.ChecksumCustom:
						_currentCollectionHash = GetCustomChecksum();
						break;
				}
				// An empty hash gives no key rather than a key ending in a hyphen.
				if (!string.IsNullOrEmpty(_currentCollectionHash))
					return $"{_objectKey}-{_currentCollectionHash}";

				return "";
			}

			/// <summary>
			///     Registers the current collection hash for the user and removes the previous one when it changed.
			/// </summary>
			private void RegisterNewUserCollectionHash()
			{
				// The per-user entry is keyed by the bare object key plus the user id and holds
				// the hash this user saw last. Example: stored "abc" and current "def" remove
				// "wave-abc" and then store "def".
				var userCollectionHash = DbCache.Retrieve(_objectKey, _cacheSurveyId, _context.User.Id);
				// Unchanged hash means no database writes.
				if (_currentCollectionHash == userCollectionHash) return;

				if (!string.IsNullOrEmpty(userCollectionHash))
				{
					var obsoleteHash = $"{_objectKey}-{userCollectionHash}";
					// We delete old collection hash because there is a new collection (non shared hash)
					DbCache.Remove(obsoleteHash, _cacheSurveyId);
				}
				// Stored with the user id so each user tracks the collection hash separately.
				DbCache.Save(_objectKey, _currentCollectionHash, _cacheSurveyId, _context.User.Id);
			}
		}

		#endregion

		#endregion

		#region FakeHttpRequest

		/// <summary>
		/// Copies referrer, client address, application path, files, filtered parameters and
		/// cookies at construction. Its parameters can later be replaced, merged, backed up and
		/// restored without touching the live request.
		/// </summary>
		private class FakeHttpRequest : IJSONTransformable
		{
			/// <summary>
			/// Holds decoded parameter values; _backup holds the copy taken by Backup.
			/// </summary>
			private readonly Hashtable _params = new Hashtable();
			private readonly Hashtable _backup = new Hashtable();
			private readonly Dictionary<string, HttpCookie> _cookies = new Dictionary<string, HttpCookie>();

			public FakeHttpRequest(HttpRequest request, HttpServerUtility server, IPrincipal userPrincipal)
			{
				UserPrincipal = userPrincipal;
				UrlReferrer = request.UrlReferrer;
				RemoteIPAddress = GetUserIP(request);
				PhysicalApplicationPath = request.PhysicalApplicationPath;
				Files = request.Files;

				// Only keys passing IsSafeParameter are kept; assigning by key means a repeated
				// key keeps its last value.
				foreach (var key in request.Params.AllKeys.Where(IsSafeParameter))
				{
					if (_params.ContainsKey(key))
						_params[key] = GetValue(key, request.Params[key]);
					else
						_params.Add(key, GetValue(key, request.Params[key]));
				}

				// Cookies are copied by name; a repeated name keeps the last cookie.
				foreach (var name in request.Cookies.AllKeys)
				{
					_cookies[name] = request.Cookies[name];
				}
			}

			/// <summary>
			/// Uses the first entry of X-Forwarded-For when present, else REMOTE_ADDR. Example: "a,
			/// b" gives "a", with no trimming applied.
			/// </summary>
			private static string GetUserIP(HttpRequest request)
			{
				var forwardedFor = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
				if (string.IsNullOrEmpty(forwardedFor))
					return request.ServerVariables["REMOTE_ADDR"];
				return forwardedFor.Split(',')[0];
			}

			/// <summary>
			/// Keys in ParametersAsString and non-string values come back unchanged. A string whose
			/// trimmed text starts with [ or { is JSON-decoded. If decoding gives null, the
			/// original string is kept. Example: "[1,2]" becomes a decoded list, "abc" stays a
			/// string.
			/// </summary>
			private static object GetValue(string key, object value)
			{
				if (ParametersAsString.ContainsKey(key)) return value;

				var result = value;
				if (!XTabAjaxEmbed.IsString(value)) return result;

				var text = value.ToString();
				if (!text.Trim().StartsWith("[") && !text.Trim().StartsWith("{")) return result;

				var decoded = JSON.JsonDecode(value.ToString());
				if (decoded != null) result = decoded;
				return result;
			}

			public string RemoteIPAddress { get; private set; }

			public bool Contains(string key)
			{
				return _params.ContainsKey(key);
			}

			public bool ContainsCookie(string name)
			{
				return _cookies.ContainsKey(name);
			}

			public HttpCookie GetCookie(string name)
			{
				if (!_cookies.ContainsKey(name)) return null;
				return _cookies[name];
			}

			/// <summary>
			/// These type checks return false for an absent key instead of failing.
			/// </summary>
			public bool IsArray(string key)
			{
				return Contains(key) && XTabAjaxEmbed.IsArray(_params[key]);
			}

			public bool IsHash(string key)
			{
				return Contains(key) && XTabAjaxEmbed.IsHash(_params[key]);
			}

			public bool IsString(string key)
			{
				return Contains(key) && XTabAjaxEmbed.IsString(_params[key]);
			}

			public object this[string key]
			{
				get
				{
					// A missing key yields null rather than an exception.
					if (_params.ContainsKey(key)) return _params[key];
					return null;
				}
			}

			public string PhysicalApplicationPath { get; private set; }

			public Uri UrlReferrer { get; private set; }

			public IPrincipal UserPrincipal { get; private set; }

			/// <summary>
			/// Merges rather than replaces: existing keys are overwritten, others kept. The same
			/// safety filter and decoding as the constructor apply; already decoded values pass
			/// through GetValue unchanged.
			/// </summary>
			private void Insert(IDictionary parameters)
			{
				foreach (var key in parameters.Keys.Cast<string>().Where(IsSafeParameter))
				{
					if (_params.ContainsKey(key))
						_params[key] = GetValue(key, parameters[key]);
					else
						_params.Add(key, GetValue(key, parameters[key]));
				}
			}

			/// <summary>
			/// Replaces all current parameters with the given ones.
			/// </summary>
			public void Update(IDictionary parameters)
			{
				_params.Clear();
				Insert(parameters);
			}

			/// <summary>
			/// Shallow copy: decoded lists and tables are shared by reference, so changing one of
			/// them after Backup also changes the backed-up value.
			/// </summary>
			public void Backup()
			{
				_backup.Clear();
				foreach (DictionaryEntry entry in _params)
				{
					_backup.Add(entry.Key, entry.Value);
				}
			}

			/// <summary>
			/// Replaces parameters with the backup; without an earlier Backup, parameters end up
			/// empty.
			/// </summary>
			public void Restore()
			{
				_params.Clear();
				foreach (DictionaryEntry entry in _backup)
				{
					_params.Add(entry.Key, entry.Value);
				}
			}

			/// <summary>
			/// When the definition parameter is a table, its entries are merged into the top level,
			/// overriding same-named keys. The definition key itself stays.
			/// </summary>
			public void FlattenDefinition()
			{
				if (IsHash(ParamDefinition))
				{
					Insert((Hashtable)_params[ParamDefinition]);
				}
			}

			public HttpFileCollection Files { get; private set; }

			/// <summary>
			/// Authenticity token and password parameters are left out before encoding, so they
			/// never appear in the JSON text.
			/// </summary>
			public string ToJSON()
			{
				var safeParams = new Hashtable();
				var keys = _params.Keys.Cast<string>().Where(key => key != ParamAuthenticityToken
																	&& key != ParamExplicitAuthenticityToken
																	&& key != ParamPassword
																	&& key != ParamPasswordActual
																	&& key != ParamPasswordConfirm);
				foreach (var key in keys)
				{
					safeParams.Add(key, _params[key]);
				}
				return JSONFormatter.Uglify(JSON.JsonEncode(safeParams));
			}
		}

		#endregion

		#region ResponseIds

		/// <summary>
		/// Hands out descending negative ids: group ids -1000, -1001, …; calculated ids -10000,
		/// -10001, …; each call takes the next id. The two ranges meet after
		/// 9000 group ids.
		/// </summary>
		private class ResponseIds
		{
			private int _responseGroupId = -1000;
			private int _calculatedResponseId = -10000;

			public int NextResponseGroupId()
			{
				var id = _responseGroupId;
				_responseGroupId--;
				return id;
			}

			public int NextCalculatedResponseId()
			{
				var id = _calculatedResponseId;
				_calculatedResponseId--;
				return id;
			}
		}

		#endregion

		#region JSON item related methods

		/// <summary>
		/// A non-array input leaves existing rules untouched. An array clears them and adds one
		/// rule per table entry, skipping other entries, so an empty array removes all rules.
		/// Numbers arrive as double from the JSON decoder and are converted to int before the enum
		/// cast.
		/// </summary>
		private void JSONItemToCalculationConditionalFormattings(object jsonItem, ICalculation calculation)
		{
			if (!IsArray(jsonItem)) return;
			var conditionalFormattings = (ArrayList)jsonItem;
			calculation.ConditionalFormattings.Clear();
			foreach (var oConditionalFormatting in conditionalFormattings)
			{
				if (IsHash(oConditionalFormatting))
				{
					var jsonItemConditionalFormatting = (Hashtable)oConditionalFormatting;
					var conditionalFormatting = CalculationFactory.GetConditionalFormatting();

					if (jsonItemConditionalFormatting.ContainsKey("condition") &&
						IsNumber(jsonItemConditionalFormatting["condition"]))
					{
						conditionalFormatting.ConditionType =
							(eConditionalFormattingType)Converter.ToInt((double)jsonItemConditionalFormatting["condition"]);
					}

					if (jsonItemConditionalFormatting.ContainsKey("extend") &&
						IsNumber(jsonItemConditionalFormatting["extend"]))
					{
						conditionalFormatting.ExtentTo =
							(eConditionalFormattingExtentTo)Converter.ToInt((double)jsonItemConditionalFormatting["extend"]);
					}

					if (jsonItemConditionalFormatting.ContainsKey("values") && IsArray(jsonItemConditionalFormatting["values"]))
					{
						var values = (ArrayList)jsonItemConditionalFormatting["values"];
						// ValueB is read only when ValueA is present and numeric.
						if (values.Count > 0 && IsNumber(values[0]))
						{
							conditionalFormatting.ValueA = (double)values[0];
							if (values.Count > 1 && IsNumber(values[1]))
							{
								conditionalFormatting.ValueB = (double)values[1];
							}
						}
					}

					if (jsonItemConditionalFormatting.ContainsKey("totalRow"))
					{
						conditionalFormatting.IsTotalRow =
							JSONItemConvertToBool(jsonItemConditionalFormatting["totalRow"]);
					}

					if (jsonItemConditionalFormatting.ContainsKey("totalColumn"))
					{
						conditionalFormatting.IsTotalColumn =
							JSONItemConvertToBool(jsonItemConditionalFormatting["totalColumn"]);
					}

					if (jsonItemConditionalFormatting.ContainsKey("crossTab"))
					{
						conditionalFormatting.IsCrossTab =
							JSONItemConvertToBool(jsonItemConditionalFormatting["crossTab"]);
					}

					// Formatting keys in the same table are applied to the rule's own Formatting
					// object.
					JSONItemFormatting(jsonItemConditionalFormatting, conditionalFormatting.Formatting);

					calculation.ConditionalFormattings.Add(conditionalFormatting);
				}
			}
		}

		/// <summary>
		/// Only keys present in the table change the number formatting; all other settings keep
		/// their earlier values.
		/// </summary>
		private void JSONItemToCalculationNumberFormatting(object jsonItem, ICalculation calculation)
		{
			if (IsHash(jsonItem))
			{
				var hash = (Hashtable)jsonItem;

				if (hash.ContainsKey("digits") &&
					IsNumber(hash["digits"]))
					calculation.NumberFormatting.Digits =
						Converter.ToInt((double)hash["digits"]);

				if (hash.ContainsKey("percentSign"))
					calculation.NumberFormatting.PercentageSign =
						JSONItemConvertToBool(hash["percentSign"]);

				if (hash.ContainsKey("parenthesis"))
					calculation.NumberFormatting.Parenthesis =
						JSONItemConvertToBool(hash["parenthesis"]);

				// Expects a pair of enable flag and replacement text. Example: [true, "-"] enables
				// replacement with "-"; a single element only sets the flag.
				if (hash.ContainsKey("replaceZeroBy") && IsArray(hash["replaceZeroBy"]))
				{
					var replaceZeroBy = (ArrayList)hash["replaceZeroBy"];
					if (replaceZeroBy.Count > 0)
					{
						calculation.NumberFormatting.EnableZeroReplacement = JSONItemConvertToBool(replaceZeroBy[0]);
						if (replaceZeroBy.Count > 1)
						{
							calculation.NumberFormatting.ReplaceZeroBy = replaceZeroBy[1].ToString();
						}
					}
				}

				// Expects a pair of threshold and replacement text. A numeric first element always
				// enables replacement. Example: [0.5, "<"] sets threshold 0.5 and text "<".
				if (hash.ContainsKey("replaceSmallBy") && IsArray(hash["replaceSmallBy"]))
				{
					var replaceSmallBy = (ArrayList)hash["replaceSmallBy"];
					if (replaceSmallBy.Count > 0 && IsNumber(replaceSmallBy[0]))
					{
						calculation.NumberFormatting.EnableSmallReplacement = true;
						calculation.NumberFormatting.SmallThreshold = (double)replaceSmallBy[0];
						if (replaceSmallBy.Count > 1)
						{
							calculation.NumberFormatting.ReplaceSmallBy = replaceSmallBy[1].ToString();
						}
					}
				}
			}
		}

		/// <summary>
		/// Each recognised key is written under a fixed option name. Flags go through
		/// JSONItemConvertToBool, some numbers become int and others stay double as decoded.
		/// Unknown keys, and non-numeric values for numeric keys, are ignored.
		/// </summary>
		private void JSONItemToCalculationAdvancedOptions(object jsonItem, ICalculation calculation)
		{
			if (IsHash(jsonItem))
			{
				var hash = (Hashtable)jsonItem;
				if (hash.ContainsKey("percentage") && IsNumber(hash["percentage"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Percentage", hash["percentage"]);
				}
				if (hash.ContainsKey("use1"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Use1", JSONItemConvertToBool(hash["use1"]));
				}
				if (hash.ContainsKey("estimator"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Estimator", JSONItemConvertToBool(hash["estimator"]));
				}
				if (hash.ContainsKey("dependent"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Dependent", hash["dependent"].ToString());
				}
				if (hash.ContainsKey("independent"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Independent", hash["independent"].ToString());
				}
				if (hash.ContainsKey("threshold") && IsNumber(hash["threshold"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Threshold", hash["threshold"]);
				}
				if (hash.ContainsKey("stdDevKnown"))
				{
					CalculationUpdateAdvancedOptions(calculation, "StdDevKnown", JSONItemConvertToBool(hash["stdDevKnown"]));
				}
				if (hash.ContainsKey("against") && IsNumber(hash["against"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Against", Converter.ToInt((double)hash["against"]));
				}
				if (hash.ContainsKey("display") && IsNumber(hash["display"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Display", hash["display"]);
				}
				if (hash.ContainsKey("low") && IsNumber(hash["low"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Low", hash["low"]);
				}
				if (hash.ContainsKey("normal") && IsNumber(hash["normal"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Normal", hash["normal"]);
				}
				if (hash.ContainsKey("high") && IsNumber(hash["high"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "High", hash["high"]);
				}
				if (hash.ContainsKey("vsTotal"))
				{
					CalculationUpdateAdvancedOptions(calculation, "vsTotal", JSONItemConvertToBool(hash["vsTotal"]));
				}
				if (hash.ContainsKey("vsEdgeTotal"))
				{
					CalculationUpdateAdvancedOptions(calculation, "vsEdgeTotal", JSONItemConvertToBool(hash["vsEdgeTotal"]));
				}
				if (hash.ContainsKey("minus"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Minus", JSONItemConvertToBool(hash["minus"]));
				}
				if (hash.ContainsKey("whereShown") && IsNumber(hash["whereShown"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "WhereShown", Converter.ToInt((double)hash["whereShown"]));
				}
				if (hash.ContainsKey(ParamType) && IsNumber(hash[ParamType]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Type", Converter.ToInt((double)hash[ParamType]));
				}
				if (hash.ContainsKey("on") && IsNumber(hash["on"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "On", Converter.ToInt((double)hash["on"]));
				}
				if (hash.ContainsKey("base") && IsNumber(hash["base"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Base", hash["base"]);
				}
				if (hash.ContainsKey("showLow"))
				{
					CalculationUpdateAdvancedOptions(calculation, "ShowLow", JSONItemConvertToBool(hash["showLow"]));
				}
				if (hash.ContainsKey("showNormal"))
				{
					CalculationUpdateAdvancedOptions(calculation, "ShowNormal", JSONItemConvertToBool(hash["showNormal"]));
				}
				if (hash.ContainsKey("showHigh"))
				{
					CalculationUpdateAdvancedOptions(calculation, "ShowHigh", JSONItemConvertToBool(hash["showHigh"]));
				}
				// Pair of enable flag and degree count; the count is stored only when numeric.
				if (hash.ContainsKey("studentDegrees") && IsArray(hash["studentDegrees"]))
				{
					var studentDegrees = (ArrayList)hash["studentDegrees"];
					if (studentDegrees.Count > 0)
					{
						CalculationUpdateAdvancedOptions(calculation, "Student", JSONItemConvertToBool(studentDegrees[0]));
						if (studentDegrees.Count > 1 && IsNumber(studentDegrees[1]))
						{
							CalculationUpdateAdvancedOptions(calculation, "StudentDegrees", studentDegrees[1]);
						}
					}
				}
				if (hash.ContainsKey("unweighted"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Unweighted", JSONItemConvertToBool(hash["unweighted"]));
				}
				if (hash.ContainsKey("colsTested"))
				{
					CalculationUpdateAdvancedOptions(calculation, "ColsTested", hash["colsTested"].ToString());
				}
				if (hash.ContainsKey("message"))
				{
					CalculationUpdateAdvancedOptions(calculation, "Message", hash["message"].ToString());
				}
				if (hash.ContainsKey("responseSelection") && IsNumber(hash["responseSelection"]))
				{
					var value = Converter.ToInt((double)hash["responseSelection"]);
					// Values outside 0 to 2 are ignored, keeping any earlier option value.
					if (value >= 0 && value <= 2)
					{
						CalculationUpdateAdvancedOptions(calculation, "ResponseSelection", value);
					}
				}
				if (hash.ContainsKey("baseSelection") && IsNumber(hash["baseSelection"]))
				{
					var value = Converter.ToInt((double)hash["baseSelection"]);
					// Values outside -2 to 2 are ignored, keeping any earlier option value.
					if (value >= -2 && value <= 2)
					{
						CalculationUpdateAdvancedOptions(calculation, "BaseSelection", value);
					}
				}
				if (hash.ContainsKey("testType") && IsNumber(hash["testType"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "TestType", Converter.ToInt((double)hash["testType"]));
				}
				if (hash.ContainsKey("columnSelection") && IsNumber(hash["columnSelection"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "ColumnSelection", Converter.ToInt((double)hash["columnSelection"]));
				}
				if (hash.ContainsKey("column") && IsNumber(hash["column"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Column", Converter.ToInt((double)hash["column"]));
				}
				if (hash.ContainsKey("unweightedBase"))
				{
					CalculationUpdateAdvancedOptions(calculation, "UnweightedBase", JSONItemConvertToBool(hash["unweightedBase"]));
				}
				if (hash.ContainsKey("displayType") && IsNumber(hash["displayType"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "DisplayType", Converter.ToInt((double)hash["displayType"]));
				}
				if (hash.ContainsKey("row1") && IsNumber(hash["row1"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Row1", Converter.ToInt((double)hash["row1"]));
				}
				if (hash.ContainsKey("row2") && IsNumber(hash["row2"]))
				{
					CalculationUpdateAdvancedOptions(calculation, "Row2", Converter.ToInt((double)hash["row2"]));
				}
			}
		}

		/// <summary>
		/// Inserts the option or overwrites an existing value under the same key.
		/// </summary>
		private void CalculationUpdateAdvancedOptions(ICalculation calculation, string key, object value)
		{
			if (calculation.AdvancedOptions.ContainsKey(key))
				calculation.AdvancedOptions[key] = value;
			else
				calculation.AdvancedOptions.Add(key, value);
		}

		#endregion

		#region request related methods

		/// <summary>
		/// Splits the parameter on '§' into name and script. Example: "n§s" gives name "n" and
		/// script "s". Returns null when the parameter is absent, when there are not exactly two
		/// parts ("a§b§c"), or when either part is empty.
		/// </summary>
		private Hashtable GetXTabChangeScriptOfCalculation()
		{
			if (!_request.Contains(ParamChangeScriptOfCalculation)) return null;
			var param = _request[ParamChangeScriptOfCalculation].ToString();
			var arr = param.Split('§');
			if (arr.Length != 2) return null;
			if (arr[0] == string.Empty || arr[1] == string.Empty) return null;
			return new Hashtable { { ParamName, arr[0] }, { ParamScript, arr[1] } };
		}


		#endregion
	}
}
