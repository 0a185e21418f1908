/*
 * Turns JSON-decoded request values (hashtables, array lists, numbers, strings) into cross-tab
 * objects: selected responses with their groups and calculated entries, formatting and item
 * properties, plus the page-level attributes read from `_request`: title, page index, portfolio
 * item, tab style, chart, waves, weighting, universe, level and settings. Most lookups accept
 * either an id or a name, resolve it through GetId or a factory, and return null when nothing
 * matches or when the record is deleted or belongs to another survey. Settings can be a stored
 * record or a JSON object whose nested sections are sent to per-section handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace BrivaRix.Models
{
	public partial class XTabAjaxEmbed : IExceptionnable
	{
		#region Methods

		#region Quick&Easy XTAB Stuffs

		/// <summary>
		/// Walks one JSON array of response specs. A plain number or string is the unique
		/// identifier of an existing response; the object returned by Clone is marked by visible
		/// and added, and unknown identifiers are skipped. A hash can add up to three entries: the
		/// response named by entryCode, a group, and a calculated response. Values of any other
		/// type are ignored.
		/// </summary>
		private void JSONItemSelectedResponses(ArrayList responses, IResponseCollection originalResponses, IResponseCollection responsesToUpdate, ResponseIds responseIds, bool visible)
		{
			foreach (object response in responses)
			{
				if (IsNumber(response) || IsString(response))
				{
					// The null-conditional call yields null when no response has this identifier,
					// so the Clone call is skipped.
					IResponse resp = originalResponses.GetFromUniqueIdentifier(response.ToString())?.Clone();
					if (resp != null)
					{
						resp.IsSelected = visible;
						responsesToUpdate.Add(resp);
					}
				}
				else if (IsHash(response))
				{
					Hashtable definition = JSONMergeProperties((Hashtable)response);
					// Here we expect an entry in the allowed responses list
					if (definition.ContainsKey("entryCode"))
					{
						IResponse resp = originalResponses.GetFromUniqueIdentifier(definition["entryCode"].ToString())?.Clone();
						if (resp != null)
						{
							JSONItemResponse(definition, resp, visible);
							responsesToUpdate.Add(resp);
						}
					}

					// groupAll takes precedence, so a hash with both groupAll true and a responses
					// array builds only the all-responses group.
					if (definition.ContainsKey("groupAll") && JSONItemConvertToBool(definition["groupAll"]))
					{
						IResponse groupResponse = QuestionFactory.GetResponse(_context);
						groupResponse.Type = eResponseType.Group;
						groupResponse.IsGroupAllResponses = true;
						// The same ResponseIds instance is passed into the recursive call below,
						// so nested groups draw their entry codes from the same sequence.
						groupResponse.EntryCode = responseIds.NextResponseGroupId().ToString(CultureInfo.InvariantCulture);
						JSONItemResponse(definition, groupResponse, visible);
						responsesToUpdate.Add(groupResponse);
					}
					else if (definition.ContainsKey(ParamResponses) && IsArray(definition[ParamResponses]))
					{
						IResponse groupResponse = QuestionFactory.GetResponse(_context);
						groupResponse.Type = eResponseType.Group;
						if (definition.ContainsKey("isLeave"))
						{
							groupResponse.IsGroupAndLeave = JSONItemConvertToBool(definition["isLeave"]);
						}
						groupResponse.EntryCode = responseIds.NextResponseGroupId().ToString(CultureInfo.InvariantCulture);
						JSONItemResponse(definition, groupResponse, visible);

						// Sub-responses are hidden unless subResponsesVisible is given, whatever
						// the group's own visibility.
						bool subVisible = false;
						if (definition.ContainsKey("subResponsesVisible"))
						{
							subVisible = JSONItemConvertToBool(definition["subResponsesVisible"]);
						}

						// The cast is backed by the IsArray test above; the recursion fills the
						// new group's own Responses collection.
						JSONItemSelectedResponses((ArrayList)definition[ParamResponses], originalResponses, groupResponse.Responses, responseIds, subVisible);
						responsesToUpdate.Add(groupResponse);
					}

					// Here a definition of a new OTHERS group or a calculated response
					if (definition.ContainsKey(ParamScript))
					{
						IResponse calculatedResponse = QuestionFactory.GetResponse(_context);
						calculatedResponse.Type = eResponseType.Calculated;
						calculatedResponse.Script = definition[ParamScript].ToString();
						calculatedResponse.EntryCode = responseIds.NextCalculatedResponseId().ToString(CultureInfo.InvariantCulture);
						JSONItemResponse(definition, calculatedResponse, visible);
						responsesToUpdate.Add(calculatedResponse);
					}
				}
			}
		}

		/// <summary>
		/// IsSelected is first set from visible, and an explicit "visible" key then overrides it.
		/// If both caption and name keys are present, the one enumerated last wins, since Hashtable
		/// order is not fixed.
		/// </summary>
		private void JSONItemResponse(Hashtable definition, IResponse response, bool visible)
		{
			response.IsSelected = visible;
			JSONItemProperties(definition, response.Properties);
			JSONItemFormatting(definition, response.Formatting);

			foreach (string key in definition.Keys)
			{
				if (key == ParamCaption || key == ParamName)
				{
					response.Caption = definition[key].ToString();
				}
				else if (key == "sort")
				{
					response.Settings.AllowSort = JSONItemConvertToBool(definition[key]);
				}
				else if (key == "visible")
				{
					response.IsSelected = JSONItemConvertToBool(definition[key]);
				}
				else if (key == "factor")
				{
					string factor = definition[key].ToString();
					// A factor such as "2.5" is stored as the string Value; empty or non-numeric
					// factors leave Value unchanged.
					if (factor != "" && MathUsefull.IsNumber(factor))
					{
						response.Value = factor;
					}
				}
			}
		}

		/// <summary>
		/// Maps the sub-population, level, universe and weighting keys to ids. A name that does not
		/// resolve leaves the existing id in place, and unrelated keys are ignored.
		/// </summary>
		private void JSONItemProperties(IDictionary definition, IItemProperties properties)
		{
			foreach (string key in definition.Keys)
			{
				if (key == ParamSubPopulation)
				{
					ISubPopulation subPopulation = GetXTabSubPopulation(definition[key]);
					if (subPopulation != null)
					{
						properties.SubPopulationId = subPopulation.Id;
					}
				}
				else if (key == ParamLevel)
				{
					ILoopLevel level = GetLevel(definition[key].ToString());
					if (level != null)
					{
						properties.LevelId = level.Id;
					}
				}
				else if (key == ParamUniverse)
				{
					IUniverse universe = GetUniverse(definition[key].ToString());
					if (universe != null)
					{
						properties.UniverseId = universe.Id;
					}
				}
				else if (key == ParamWeighting)
				{
					IWeighting weighting = GetWeighting(definition[key].ToString());
					if (weighting != null)
					{
						properties.WeightingId = weighting.Id;
					}
				}
			}
		}

		private static void JSONItemFormatting(IDictionary definition, IFont formatting)
		{
			foreach (string key in definition.Keys)
			{
				if (key == "bold")
				{
					formatting.IsBold = JSONItemConvertToBool(definition[key]);
				}
				else if (key == "italic")
				{
					formatting.IsItalic = JSONItemConvertToBool(definition[key]);
				}
				else if (key == "underline")
				{
					formatting.IsUnderline = JSONItemConvertToBool(definition[key]);
				}
				else if (key == "foreColor" || key == "fontColor")
				{
					string color = definition[key].ToString();
					// Blank or whitespace-only colours leave the current colour unchanged; each
					// colour has two key aliases, and when both are present the last one
					// enumerated wins.
					if (color.Trim() != string.Empty)
					{
						formatting.HexaForeColor = color;
					}
				}
				else if (key == "backColor" || key == "background")
				{
					string color = definition[key].ToString();
					if (color.Trim() != string.Empty)
					{
						formatting.HexaBackColor = color;
					}
				}
			}
		}

		/// <summary>
		/// Tries, in order: a real boolean, the words "enable" and "disable", a number converted
		/// through an int, then Converter.ToBoolean. Any exception in that last step gives false.
		/// For example "disable" returns false, and true returns true.
		/// </summary>
		private static bool JSONItemConvertToBool(object value)
		{
			if (IsBoolean(value))
			{
				return (bool)value;
			}
			if (IsString(value))
			{
				if (value.ToString() == "enable")
				{
					return true;
				}
				if (value.ToString() == "disable")
				{
					return false;
				}
			}

			if (MathUsefull.IsNumber(value))
			{
				return Converter.ToBoolean(Converter.ToInt(value));
			}
			try
			{
				return Converter.ToBoolean(value);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Produces a sort code: 0 for disable or false, 1 for enable, desc, descending or true,
		/// and 2 for reverse, asc or ascending. Unknown strings and other types return
		/// defaultValue, so callers can pass the current setting to keep it.
		/// </summary>
		private static int JSONItemConvertToSort(object value, int defaultValue)
		{
			if (IsBoolean(value))
			{
				return (bool)value ? 1 : 0;
			}
			if (IsString(value))
			{
				if (value.ToString() == "reverse" || value.ToString() == "asc"
					|| value.ToString() == "ascending")
				{
					return 2;
				}
				if (value.ToString() == "enable" || value.ToString() == "desc"
					|| value.ToString() == "descending")
				{
					return 1;
				}
				if (value.ToString() == "disable")
				{
					return 0;
				}
			}
			else if (IsNumber(value))
			{
				// Numbers are unboxed as double; Convert.ToInt32 rounds, so 1.0 gives 1.
				return Convert.ToInt32((double)value);
			}

			return defaultValue;
		}

		#endregion

		#region Various Attributes

		/// <summary>
		/// A missing title gives an empty string, not null.
		/// </summary>
		private string GetXTabTitle()
		{
			if (!_request.Contains(ParamTitle))
			{
				return string.Empty;
			}
			return _request[ParamTitle].ToString();
		}

		/// <summary>
		/// A missing or non-numeric value gives page 0; "3" gives 3.
		/// </summary>
		private int GetXTabPageIndex()
		{
			if (!_request.Contains(ParamPageIndex))
			{
				return 0;
			}
			string pageIndex = _request[ParamPageIndex].ToString();
			if (!MathUsefull.IsNumber(pageIndex))
			{
				return 0;
			}
			return Converter.ToInt(pageIndex);
		}

		/// <summary>
		/// Accepts a numeric id or a "portfolio|item" pair of names. The pair must split into
		/// exactly two non-empty parts, so "Brands|Logo" is queried while "Brands" or "Brands|"
		/// returns null.
		/// </summary>
		private IPortfolioItem GetXTabPortfolioItem()
		{
			if (!_request.Contains(ParamPortfolioItem) || _context.Survey == null)
			{
				return null;
			}
			string name = _request[ParamPortfolioItem].ToString();
			int id = 0;
			if (MathUsefull.IsNumber(name))
			{
				id = Converter.ToInt(name);
			}
			else
			{
				string[] listItem = name.Split('|');
				if (listItem.Length != 2)
				{
					return null;
				}

				string portfolio = listItem[0];
				string item = listItem[1];
				if (portfolio == string.Empty || item == string.Empty)
				{
					return null;
				}

				// Both names go through Query.FormatString before being placed in quotes, and the
				// join is limited to the current survey's portfolios.
				string query = string.Format(
					"SELECT " + Table.PortfolioItems.TableName + "." + Table.PortfolioItems.Id +
					" FROM " + Table.PortfolioItems.TableName +
						" INNER JOIN " + Table.Portfolios.TableName +
						" ON " + Table.PortfolioItems.TableName + "." + Table.PortfolioItems.PortfolioId + " = " + Table.Portfolios.TableName + "." + Table.Portfolios.Id +
					" WHERE (" + Table.Portfolios.TableName + "." + Table.Portfolios.Name + "='{0}' AND " +
					Table.PortfolioItems.TableName + "." + Table.PortfolioItems.Name + "='{1}' AND " +
					Table.Portfolios.TableName + "." + Table.Portfolios.SurveyId + "={2});",
					Query.FormatString(portfolio), Query.FormatString(item),
					_context.Survey.Id
					);

				Query request = GetQuery();
				IDataReader reader = request.GetReader(query);

				if (reader != null)
				{
					// If several rows match, the last id read wins; no rows leaves id at 0, which
					// returns null below.
					while (reader.Read())
					{
						id = (int)reader[Table.PortfolioItems.Id];
					}
					reader.Close();
				}
			}

			if (id <= 0)
			{
				return null;
			}
			IPortfolioItem ret = PortfolioFactory.GetPortfolioItem(_context, id);

			// Numeric ids skip the survey-filtered query, so this check is what rejects items from
			// other surveys for them.
			if (ret.IsDeleted || ret.SurveyId != _context.Survey.Id)
			{
				return null;
			}

			return ret;
		}

		/// <summary>
		/// Returns null when the parameter is missing, unresolvable or deleted; no survey id
		/// comparison is made here.
		/// </summary>
		private ITabStyle GetTabStyle()
		{
			if (!_request.Contains(ParamTabStyle))
			{
				return null;
			}

			int id = GetId(Table.TabStyles, _request[ParamTabStyle].ToString());
			if (id <= 0)
			{
				return null;
			}

			ITabStyle ret = TabStyleFactory.GetTabStyle(_context, id);
			if (ret == null)
			{
				return null;
			}
			if (ret.IsDeleted)
			{
				return null;
			}
			return ret;
		}

		/// <summary>
		/// Three forms are accepted: a hash, re-encoded to JSON text for an AJAX template; the
		/// literal marker, which gives an AJAX template with an empty definition; or an id or name
		/// of a stored template.
		/// </summary>
		private IChartTemplate GetXTabChart()
		{
			if (!_request.Contains(ParamChart))
			{
				return null;
			}

			if (_request.IsHash(ParamChart))
			{
				return ChartTemplateFactory.GetChartAJAXTemplate(_context, JSON.JsonEncode(_request[ParamChart]));
			}
			if (_request[ParamChart].ToString() == "__create_json_chart__")
			{
				return ChartTemplateFactory.GetChartAJAXTemplate(_context, string.Empty);
			}

			int id = GetId(Table.ChartTemplates, _request[ParamChart].ToString());
			if (id <= 0)
			{
				return null;
			}

			IChartTemplate ret = ChartTemplateFactory.GetChartTemplate(_context, id);
			if (ret == null)
			{
				return null;
			}
			if (ret.IsDeleted)
			{
				return null;
			}
			return ret;
		}

		/// <summary>
		/// Waves apply only to ODATA data sources with survey settings and a controller present.
		/// The request value replaces the stored WaveIds even when it trims to empty, and an empty
		/// selection leaves every wave's IsSelected flag untouched.
		/// </summary>
		private IWaveCollection GetXTabWaves()
		{
			if (_context.Survey == null || _context.Survey.DataSource.Type != eDataSourceType.ODATA)
			{
				return null;
			}

			if (_context.SurveySettings == null || _context.SyvonixVistaCtrl == null)
			{
				return null;
			}

			IWaveCollection ret = WaveFactory.GetCollection(_context);

			string waveSelection = _context.SurveySettings.WaveIds;
			if (_request.Contains(ParamWaves))
			{
				waveSelection = _request[ParamWaves].ToString().Trim();
			}

			if (waveSelection.Length > 0)
			{
				// Splits on '|' or ';'; "3;Spring" selects the wave with id 3 and the wave named
				// Spring, and deselects the others.
				IList<string> waves = new List<string>(waveSelection.Split(new[] { '|', ';' }));

				foreach (IWave wave in ret)
				{
					wave.IsSelected = waves.Contains(wave.Id.ToString(CultureInfo.InvariantCulture)) ||
						waves.Contains(wave.Name.ToString(CultureInfo.InvariantCulture));
				}
			}

			return ret;
		}

		/// <summary>
		/// The number -1 asks for the no-weighting object rather than a lookup.
		/// </summary>
		private IWeighting GetWeighting()
		{
			if (!_request.Contains(ParamWeighting))
			{
				return null;
			}

			string weighting = _request[ParamWeighting].ToString();
			if (MathUsefull.IsNumber(weighting) && Converter.ToInt(weighting) == -1)
			{
				return WeightingFactory.GetNoWeighting(_context);
			}
			return GetWeighting(weighting);
		}

		/// <summary>
		/// Named or numbered weightings are rejected when unresolved, deleted or owned by another
		/// survey.
		/// </summary>
		private IWeighting GetWeighting(string idOrName)
		{
			if (MathUsefull.IsNumber(idOrName) && Converter.ToInt(idOrName) == -1)
			{
				return WeightingFactory.GetNoWeighting(_context);
			}

			int id = GetId(Table.Weightings, idOrName);

			if (id <= 0)
			{
				return null;
			}

			IWeighting ret = WeightingFactory.GetWeighting(_context, id);
			if (ret == null)
			{
				return null;
			}

			if (ret.IsDeleted)
			{
				return null;
			}

			if (ret.SurveyId != _context.Survey.Id)
			{
				return null;
			}

			return ret;
		}

		private IUniverse GetUniverse()
		{
			if (_request.Contains(ParamUniverse))
			{
				return GetUniverse(_request[ParamUniverse].ToString());
			}
			return null;
		}

		/// <summary>
		/// A number is passed straight to the factory, and a universe whose Id is 0 counts as not
		/// found. Otherwise the name is compared exactly against each universe, then looked up as a
		/// sub-population, whose id is used to build the universe.
		/// </summary>
		private IUniverse GetUniverse(string idOrName)
		{
			if (MathUsefull.IsNumber(idOrName))
			{
				int id = Converter.ToInt(idOrName);
				IUniverse uRet = UniverseFactory.GetUniverse(_context, id);
				if (uRet == null)
				{
					return null;
				}

				if (uRet.Id != 0)
				{
					return uRet;
				}
				return null;
			}

			IUniverseCollection universes = UniverseFactory.GetCollection(_context);
			IUniverse universe = null;
			foreach (IUniverse u in universes)
			{
				if (u.Name != idOrName)
				{
					continue;
				}
				universe = u;
				break;
			}

			if (universe == null)
			{
				int id = GetId(Table.SubPopulations, idOrName);
				// Ids strictly above SubPopulation_Max and up to SubPopulation_Min return null
				// before any sub-population is loaded.
				if (id > (int)eParameterID.SubPopulation_Max && id <= (int)eParameterID.SubPopulation_Min)
				{
					return null;
				}

				ISubPopulation subPopulation = SubPopulationFactory.GetSubPopulation(_context, id);
				if (subPopulation == null)
				{
					return null;
				}

				if (subPopulation.IsDeleted)
				{
					return null;
				}

				if (subPopulation.SurveyId != _context.Survey.Id)
				{
					return null;
				}

				universe = UniverseFactory.GetUniverse(_context, subPopulation.Id);
			}

			if (universe == null)
			{
				return null;
			}

			if (universe.Id != 0)
			{
				return universe;
			}
			return null;
		}

		private ILoopLevel GetLevel()
		{
			if (!_request.Contains(ParamLevel))
			{
				return null;
			}

			return GetLevel(_request[ParamLevel].ToString());
		}

		/// <summary>
		/// When the input is numeric, name stays empty; otherwise id stays -99. The first level
		/// whose Id equals id or whose Caption equals name is returned.
		/// </summary>
		private ILoopLevel GetLevel(string idOrName)
		{
			string name = string.Empty;
			int id = -99;
			if (MathUsefull.IsNumber(idOrName))
			{
				id = Converter.ToInt(idOrName);
			}
			else
			{
				name = idOrName;
			}

			ILoopLevelCollection levels = LoopLevelFactory.GetCollection(_context);
			if (levels == null)
			{
				return null;
			}

			foreach (ILoopLevel level in levels)
			{
				if (level.Id != id && level.Caption != name)
				{
					continue;
				}
				return level;
			}
			return null;
		}
		#endregion

		#region Settings

		/// <summary>
		/// A stored settings record with SurveyId 0 is accepted for any survey; others must match
		/// the current survey.
		/// </summary>
		private IXTabSettings GetXTabSettings()
		{
			// <settings> can be a simple Id or Name, or directly a JSON object
			if (!_request.Contains(ParamSettings))
			{
				return null;
			}

			if (IsHash(_request[ParamSettings]))
			{
				return JSONItemToXTabSettings(_request[ParamSettings]);
			}

			int id = GetId(Table.XTabSettings, _request[ParamSettings].ToString());
			if (id <= 0)
			{
				return null;
			}

			IXTabSettings ret = XTabSettingsFactory.GetSettings(_context, id);
			if (ret == null)
			{
				return null;
			}
			if (ret.IsDeleted)
			{
				return null;
			}
			if (ret.SurveyId != 0 && ret.SurveyId != _context.Survey.Id)
			{
				return null;
			}
			return ret;
		}

		/// <summary>
		/// Starts from the stored settings named by name (preferred over id) or, when neither key
		/// is given or the record is deleted, from fresh settings; the JSON sections are then
		/// applied on top. A name or id that GetId cannot resolve returns null instead of falling
		/// back.
		/// </summary>
		private IXTabSettings JSONItemToXTabSettings(object jsonItem)
		{
			if (!IsHash(jsonItem))
			{
				return null;
			}

			IXTabSettings settings = null;

			Hashtable definition = (Hashtable)jsonItem;
			if (definition.ContainsKey(ParamName) || definition.ContainsKey(ParamId))
			{
				string spec = definition.ContainsKey(ParamName) ? definition[ParamName].ToString() : definition[ParamId].ToString();

				int id = GetId(Table.XTabSettings, spec);
				if (id <= 0)
				{
					return null;
				}

				settings = XTabSettingsFactory.GetSettings(_context, id);
				if (settings == null || settings.IsDeleted)
				{
					settings = null;
				}
			}

			if (settings == null)
			{
				settings = XTabSettingsFactory.GetSettings(_context);
			}

			JSONItemToXTabSettingsDefinition(settings, definition);
			return settings;
		}

		private void JSONItemToXTabSettingsDefinition(IXTabSettings s, Hashtable h)
		{
			// Only keys whose value is itself a hash are dispatched; scalar top-level keys and
			// unknown section names are ignored. The query is evaluated lazily over h.Keys while
			// the loop runs.
			IEnumerable<string> nestedKeys = h.Keys.Cast<string>().Where((key) => IsHash(h[key]));

			foreach (string hashKey in nestedKeys)
			{
				switch (hashKey)
				{
					case ParamRows:
						JSONItemXTabSettingsRows((Hashtable)h[hashKey], s);
						break;
					case ParamColumns:
						JSONItemXTabSettingsCols((Hashtable)h[hashKey], s);
						break;
					case ParamEdges:
						JSONItemXTabSettingsEdges((Hashtable)h[hashKey], s);
						break;
					case ParamCalculations:
						JSONItemXTabSettingsCalcs((Hashtable)h[hashKey], s);
						break;
					case "results":
						JSONItemXTabSettingsResults((Hashtable)h[hashKey], s);
						break;
					case "rawData":
						JSONItemXTabSettingsRawData((Hashtable)h[hashKey], s);
						break;
				}
			}
		}

		/// <summary>
		/// Each key sets one row-related merge option; unknown keys are ignored.
		/// </summary>
		private void JSONItemXTabSettingsRows(IDictionary h, IXTabSettings s)
		{
			foreach (string key in h.Keys)
			{
				// The point here is to avoid any nested sections `experiment.analysis.settings.rows.total.row = true`
				switch (key)
				{
					case "total":
						JSONItemXTabSettingsTotal(s.MergeOptions.Totals.Row, h[key]);
						break;
					case "totalQuestion":
						JSONItemXTabSettingsTotal(s.MergeOptions.Totals.Question, h[key]);
						break;
					case "showCaption":
						s.MergeOptions.Captions.ShowQuestionCaptionsInRow = JSONItemConvertToBool(h[key]);
						break;
					case "suppression":
						// A boolean toggles suppression, an empty string turns it off, and a
						// number turns it on with that threshold, so 5 gives an active threshold
						// of 5.0. Other strings leave it unchanged.
						if (IsBoolean(h[key]))
						{
							s.MergeOptions.Suppressions.Row.Activate = JSONItemConvertToBool(h[key]);
						}
						else if (IsString(h[key]) && h[key].ToString() == string.Empty)
						{	// empty `rows` suppression
							s.MergeOptions.Suppressions.Row.Activate = false;
						}
						else if (IsNumber(h[key]))
						{
							s.MergeOptions.Suppressions.Row.Activate = true;
							s.MergeOptions.Suppressions.Row.ThresholdValue = (double)h[key];
						}
						break;
					case "sort":
						// The current row sort is the default, so an unrecognised value keeps it.
						s.MergeOptions.Sortings.Row = JSONItemConvertToSort(h[key], s.MergeOptions.Sortings.Row);
						break;
					case "breakTable":
						s.MergeOptions.Breaks.OnePagePerQuestionInRow = JSONItemConvertToBool(h[key]);
						break;
					case "breakChart":
						s.MergeOptions.Chart.OnePagePerQuestionInRow = JSONItemConvertToBool(h[key]);
						break;
					case "copyTotal":
						s.MergeOptions.Breaks.CopyTotalRowsInBreaks = JSONItemConvertToBool(h[key]);
						break;
					case "onTheirOwnRow":
						s.MergeOptions.Captions.QuestionCaptionsInTheirOwnRow = JSONItemConvertToBool(h[key]);
						break;
					case "advancedSort":
						JSONItemXTabSettingsAdvancedSort(s.MergeOptions.AdvancedSorts.Row, h[key]);
						break;
				}
			}
		}
		#endregion

		#endregion
	}
}
