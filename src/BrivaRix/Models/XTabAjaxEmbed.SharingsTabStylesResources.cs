/*
 * Serves AJAX actions that read, add and remove sharing entries on survey objects, and that list,
 * save and delete tab styles and resources; it also returns the survey state and the current user.
 * The three sharing entry points pick one object type from whichever request parameter they test
 * first. A matching Get…ForSharing method resolves that parameter to an id, loads the object and
 * rejects it if missing or deleted. SaveSharing and DeleteSharing then check the caller's right to
 * share, turn the posted list into a collection through GetContactsForSharing, apply it, and echo
 * the object's current sharings. Failures call SetException and return false or null; successes
 * call SetSuccessOutput.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using SyvonixVistaCmn;
using SyvonixVistaCmn.Assets;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Function;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;
using SyvonixVistaCmn.Utility;
using SyvonixVistaCmn.Function.InitialTable;
using SyvonixVistaCmn.Tables;
using System.Web.SessionState;
using System.Web;

namespace BrivaRix.Models
{
	public partial class XTabAjaxEmbed : IExceptionnable
	{
		/// <summary>
		/// Reads the sharings of one object. The parameters are tested in a fixed order and the
		/// first present one decides; a request carrying both a subpopulation and a portfolio reads
		/// the subpopulation. When a getter returns null it has already set its own error, so the
		/// method returns false without replacing that message.
		/// </summary>
		private bool ExecuteGetSharings()
		{
			IUserSharingCollection sharings = null;
			if (_request.Contains(ParamSubPopulation))
			{
				ISubPopulation subPop = GetSubPopulationForSharing();
				if (subPop == null)
					return false;
				sharings = subPop.GetSharings();
			}
			else if (_request.Contains(ParamCalculatedQuestion))
			{
				ICalculatedQuestion calculatedQuestion = GetCalculatedQuestionForSharing();
				if (calculatedQuestion == null)
					return false;
				sharings = calculatedQuestion.GetSharings();
			}
			else if (_request.Contains(ParamProfile))
			{
				IProfileQuestions profile = GetProfileQuestionsForSharing();
				if (profile == null)
					return false;
				sharings = profile.GetSharings();
			}
			else if (_request.Contains(ParamPortfolio))
			{
				IPortfolio portfolio = GetPortfolioForSharing();
				if (portfolio == null)
					return false;
				sharings = portfolio.GetSharings();
			}
			else if (_request.Contains(ParamSettings))
			{
				IXTabSettings settings = GetXTabSettingsForSharing();
				if (settings == null)
					return false;
				sharings = settings.GetSharings();
			}
			else if (_request.Contains(ParamTabStyle))
			{
				ITabStyle tabStyle = GetTabStyleForSharing();
				if (tabStyle == null)
					return false;
				sharings = tabStyle.GetSharings();
			}
			else if (_request.Contains(ParamChartTemplate)
				|| _request.Contains(ParamChart))
			{
				// Either the chart-template or the chart parameter leads here; the getter reads
				// the chart-template value first when both are present.
				IChartTemplate chartTemplate = GetChartTemplateForSharing();
				if (chartTemplate == null)
					return false;
				sharings = chartTemplate.GetSharings();
			}
			else if (_request.Contains(ParamResource))
			{
				IResource resource = GetResourceForSharing();
				if (resource == null)
					return false;
				sharings = resource.GetSharings();
			}
			else if (_request.Contains(ParamPortfolioLinkTheme))
			{
				IPortfolioLinkTheme theme = GetPortfolioLinkThemeForSharing();
				if (theme == null)
					return false;
				sharings = theme.GetSharings();
			}

			// Null here means either that no known parameter was present or that the resolved
			// object's GetSharings returned null; both are reported as an incomplete query.
			if (sharings == null)
			{
				SetException("error.incompleteQuery");
				return false;
			}

			// The collection is converted to its base form before serialisation, so the JSON has
			// that form's shape.
			SetSuccessOutput(sharings.ToCollectionBase().ToJSON());
			return true;
		}

		/// <summary>
		/// Repeats the dispatcher's presence check so it also works when called alone. GetId turns
		/// the raw id or name into an id, and a result of zero or less means nothing matched. A
		/// subpopulation that is deleted or belongs to a survey other than the context's is
		/// reported with the same not-found message as a missing one.
		/// </summary>
		private ISubPopulation GetSubPopulationForSharing()
		{
			if (!_request.Contains(ParamSubPopulation))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int subPopulationId = GetId(Table.SubPopulations, _request[ParamSubPopulation].ToString());
			if (subPopulationId <= 0)
			{
				SetException("error.cannotFoundSpecifySubPopulation");
				return null;
			}

			ISubPopulation subPopulation = SubPopulationFactory.GetSubPopulation(_context, subPopulationId);
			if (subPopulation == null)
			{
				SetException("error.cannotFoundSpecifySubPopulation");
				return null;
			}

			// The survey comparison keeps a caller from reaching another survey's subpopulation by
			// id; the caller cannot tell this case from a missing item.
			if (subPopulation.IsDeleted || subPopulation.SurveyId != _context.Survey.Id)
			{
				SetException("error.cannotFoundSpecifySubPopulation");
				return null;
			}

			return subPopulation;
		}

		/// <summary>
		/// Same steps as the subpopulation getter, for profiles: resolve the id, load, then reject
		/// it if deleted or from another survey.
		/// </summary>
		private IProfileQuestions GetProfileQuestionsForSharing()
		{
			if (!_request.Contains(ParamProfile))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int profileId = GetId(Table.ProfileQuestions, _request[ParamProfile].ToString());
			if (profileId <= 0)
			{
				SetException("error.cannotFoundProfile");
				return null;
			}

			IProfileQuestions profile = ProfileQuestionsFactory.GetProfile(_context, profileId);
			if (profile == null)
			{
				SetException("error.cannotFoundProfile");
				return null;
			}

			if (profile.IsDeleted || profile.SurveyId != _context.Survey.Id)
			{
				SetException("error.cannotFoundProfile");
				return null;
			}

			return profile;
		}

		/// <summary>
		/// Same steps for portfolios, with the same survey check and portfolio-specific error keys.
		/// </summary>
		private IPortfolio GetPortfolioForSharing()
		{
			if (!_request.Contains(ParamPortfolio))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int portfolioId = GetId(Table.Portfolios, _request[ParamPortfolio].ToString());
			if (portfolioId <= 0)
			{
				SetException("error.cannotFoundPortfolio");
				return null;
			}

			IPortfolio portfolio = PortfolioFactory.GetPortfolio(_context, portfolioId);
			if (portfolio == null)
			{
				SetException("error.cannotFoundPortfolio");
				return null;
			}

			if (portfolio.IsDeleted || portfolio.SurveyId != _context.Survey.Id)
			{
				SetException("error.cannotFoundPortfolio");
				return null;
			}

			return portfolio;
		}

		/// <summary>
		/// Same steps for crosstab settings, but the survey check is looser; see the condition
		/// below.
		/// </summary>
		private IXTabSettings GetXTabSettingsForSharing()
		{
			if (!_request.Contains(ParamSettings))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int settingsId = GetId(Table.XTabSettings, _request[ParamSettings].ToString());
			if (settingsId <= 0)
			{
				SetException("error.cannotFoundSpecifyXTabSettings");
				return null;
			}

			IXTabSettings settings = XTabSettingsFactory.GetSettings(_context, settingsId);
			if (settings == null)
			{
				SetException("error.cannotFoundSpecifyXTabSettings");
				return null;
			}

			// A SurveyId of 0 passes for any current survey; a nonzero one must match. For
			// example, SurveyId 0 is accepted everywhere, while SurveyId 7 is accepted only while
			// survey 7 is the context's.
			if (settings.IsDeleted || (settings.SurveyId != 0 && settings.SurveyId != _context.Survey.Id))
			{
				SetException("error.cannotFoundSpecifyXTabSettings");
				return null;
			}

			return settings;
		}

		/// <summary>
		/// Tab styles get no survey check; only a missing, unresolved or deleted style is refused.
		/// </summary>
		private ITabStyle GetTabStyleForSharing()
		{
			if (!_request.Contains(ParamTabStyle))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int tabStyleId = GetId(Table.TabStyles, _request[ParamTabStyle].ToString());
			if (tabStyleId <= 0)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return null;
			}
			ITabStyle tabStyle = TabStyleFactory.GetTabStyle(this._context, tabStyleId);
			if (tabStyle == null)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return null;
			}
			if (tabStyle.IsDeleted)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return null;
			}

			return tabStyle;
		}

		private IChartTemplate GetChartTemplateForSharing()
		{
			if (!(_request.Contains(ParamChartTemplate)
				|| _request.Contains(ParamChart)))
			{
				SetException("error.incompleteQuery");
				return null;
			}

			// When both parameters are present, the chart-template value wins over the chart
			// value.
			String idOrName = _request.Contains(ParamChartTemplate) ? _request[ParamChartTemplate].ToString()
					: _request[ParamChart].ToString();
			int chartTemplateId = GetId(Table.ChartTemplates, idOrName);
			if (chartTemplateId <= 0)
			{
				SetException("error.cannotFoundSpecifyChartTemplate");
				return null;
			}

			IChartTemplate chartTemplate = ChartTemplateFactory.GetChartTemplate(_context, chartTemplateId);
			// An object whose Id is 0 is treated as not found, like a null or deleted one.
			if (chartTemplate == null || chartTemplate.Id == 0 || chartTemplate.IsDeleted)
			{
				SetException("error.cannotFoundSpecifyChartTemplate");
				return null;
			}

			return chartTemplate;
		}

		/// <summary>
		/// Resources, like tab styles and chart templates, are checked only for existence, a
		/// nonzero Id and the deleted flag.
		/// </summary>
		private IResource GetResourceForSharing()
		{
			if (!_request.Contains(ParamResource))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int resourceId = GetId(Table.Resources, _request[ParamResource].ToString());
			if (resourceId <= 0)
			{
				SetException("error.cannotFoundResource");
				return null;
			}

			IResource resource = ResourceFactory.GetResource(this._context, resourceId);
			if (resource == null || resource.Id == 0 || resource.IsDeleted)
			{
				SetException("error.cannotFoundResource");
				return null;
			}

			return resource;
		}

		/// <summary>
		/// Themes are loaded through the portfolio factory and get the same existence, Id and
		/// deleted checks.
		/// </summary>
		private IPortfolioLinkTheme GetPortfolioLinkThemeForSharing()
		{
			if (!_request.Contains(ParamPortfolioLinkTheme))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int themeId = GetId(Table.PortfolioLinksThemes, _request[ParamPortfolioLinkTheme].ToString());
			if (themeId <= 0)
			{
				SetException("error.cannotFoundTheme");
				return null;
			}

			IPortfolioLinkTheme theme = PortfolioFactory.GetTheme(this._context, themeId);
			if (theme == null || theme.Id == 0 || theme.IsDeleted)
			{
				SetException("error.cannotFoundTheme");
				return null;
			}

			return theme;
		}

		/// <summary>
		/// Builds the sharing entries from the posted array. Entries that are not hashtables, or
		/// that lack a type, are skipped without error. An out-of-range permission or resharing
		/// value, or a malformed entry, aborts the whole list and returns null. toRemove relaxes
		/// the everybody check and is passed to the contact lookup.
		/// </summary>
		private IUserSharingBaseCollection GetContactsForSharing(IDbObjectSharing entity, bool toRemove = false)
		{
			if (!_request.Contains(ParamSharings))
			{
				SetException("error.expectedSharingsParameter");
				return null;
			}
			if (!IsArray(_request[ParamSharings]))
			{
				SetException("error.invalidSharingsParameter");
				return null;
			}
			IUserSharingBaseCollection result = UserSharingFactory.GetBaseCollection();
			ArrayList list = (ArrayList)_request[ParamSharings];
			IUserContactCollection contacts = UserFactory.GetUserContactCollection(this._context);
			foreach (var entry in list)
			{
				if (IsHash(entry))
				{
					Hashtable item = (Hashtable)entry;
					if (item.ContainsKey(ParamType))
					{
						// Permission and resharing default to their lowest values when the keys
						// are absent or not numbers.
						int permission = (int)UserSharingPermission.Nothing;
						if (item.ContainsKey("permission")
							&& IsNumber(item["permission"]))
						{
							// The value is unboxed as a double before conversion, so a posted 2
							// becomes the integer 2 and is then range-checked.
							permission = Converter.ToInt((double)item["permission"]);
							if (permission < (int)UserSharingPermission.Nothing
								|| permission > (int)UserSharingPermission.Administration)
							{
								SetException("error.invalidPermissionParameter");
								return null;
							}
						}
						int resharing = (int)UserSharingResharing.None;
						if (item.ContainsKey("resharing")
							&& IsNumber(item["resharing"]))
						{
							resharing = Converter.ToInt((double)item["resharing"]);
							if (resharing < (int)UserSharingResharing.None
								|| resharing > (int)UserSharingResharing.EnableResharing)
							{
								SetException("error.invalidResharingParameter");
								return null;
							}
						}

						IUserSharingBase sharing;
						// The type "all" shares with everybody through entity type All and id 0.
						// Adding it needs the contacts' SeeAll right, but removing it does not.
						if (item[ParamType].ToString() == "all")
						{
							if (!toRemove && !contacts.SeeAll)
							{
								SetException("error.notAllowedToShareWithEveryBody");
								return null;
							}

							sharing = UserSharingFactory.GetUserSharingBase(UserEntityType.All, 0, permission, resharing);
						}
						else
						{
							// Every other type must carry a guid, or the whole request is
							// rejected.
							if (!item.ContainsKey("guid"))
							{
								SetException("error.invalidSharingsParameter");
								return null;
							}

							// An entry naming the current user is skipped, so users never add or
							// remove sharing with themselves.
							if (item["guid"].ToString() == _context.User.GUID)
								continue;

							if (!IsCorrectUserEntityTypeString(item[ParamType].ToString()))
							{
								SetException("error.invalidSharingsParameter");
								return null;
							}

							// Unknown contacts are dropped silently, as is a user contact who
							// created the entity, so the creator never appears in the collection
							// passed on.
							IUserEntity contact = contacts.GetContact(GetUserEntityTypeFromString(item[ParamType].ToString()), item["guid"].ToString(), toRemove);
							if (contact == null
								|| (contact.Type == UserEntityType.User
								 && contact.Id == entity.CreatedBy))
							{
								continue;
							}

							sharing = UserSharingFactory.GetUserSharingBase(contact.Type, contact.Id, permission, resharing);
						}
						// A null result from the factory is not added.
						if (sharing != null)
							result.Add(sharing);
					}
				}
			}
			// The result may be empty, for example when every entry was skipped; callers then
			// apply nothing but still report success.
			return result;
		}

		/// <summary>
		/// Only the creator or a user whose reshare permission reaches EnableResharing may change
		/// sharings; searchGlobally is passed to that permission lookup. A null entity means the
		/// getter already set an error.
		/// </summary>
		private bool SaveSharing(string entityType, IDbObjectSharing entity, bool searchGlobally = false)
		{
			if (entity == null)
				return false;

			if (entity.CreatedBy != this._context.User.Id
				&& UserSharingFactory.GetResharePermission(_context, entityType, entity.Id, searchGlobally) < (int)UserSharingResharing.EnableResharing)
			{
				SetException("error.notAllowedToShareThisItem");
				return false;
			}

			IUserSharingBaseCollection sharings = GetContactsForSharing(entity);
			if (sharings == null)
				return false;

			// An empty collection skips the save entirely. A failed save reports the entity's own
			// exception message when one is set, otherwise a generic key.
			if (sharings.Count != 0 && !entity.SaveSharing(sharings))
			{
				String strMessage = "error.unhandleError";
				if (entity.LastException != null)
				{
					strMessage = entity.LastException.Message;
				}
				SetException(strMessage);
				return false;
			}
			IUserSharingCollection result = entity.GetSharings();

			// The response always holds the sharings as stored after the change, or "[]" when none
			// come back.
			SetSuccessOutput(result == null ? "[]" : result.ToCollectionBase().ToJSON());
			return true;
		}

		/// <summary>
		/// The sharings parameter is required before any lookup, so its absence is reported first.
		/// The dispatch order matches ExecuteGetSharings. searchGlobally is true for settings, tab
		/// styles, chart templates, resources and themes, and false for the four survey-checked
		/// types.
		/// </summary>
		private bool ExecuteSaveSharing()
		{
			if (!_request.Contains(ParamSharings))
			{
				SetException("error.expectedSharingsParameter");
				return false;
			}

			if (_request.Contains(ParamSubPopulation))
			{
				return SaveSharing("subpopulation", GetSubPopulationForSharing());
			}
			else if (_request.Contains(ParamCalculatedQuestion))
			{
				return SaveSharing("calculatedquestion", GetCalculatedQuestionForSharing());
			}
			else if (_request.Contains(ParamProfile))
			{
				return SaveSharing(ParamProfile, GetProfileQuestionsForSharing());
			}
			else if (_request.Contains(ParamPortfolio))
			{
				return SaveSharing(ParamPortfolio, GetPortfolioForSharing());
			}
			else if (_request.Contains(ParamSettings))
			{
				return SaveSharing("xtabsettings", GetXTabSettingsForSharing(), true);
			}
			else if (_request.Contains(ParamTabStyle))
			{
				return SaveSharing("tabstyle", GetTabStyleForSharing(), true);
			}
			else if (_request.Contains(ParamChartTemplate)
				|| _request.Contains(ParamChart))
			{
				return SaveSharing("charttemplate", GetChartTemplateForSharing(), true);
			}
			else if (_request.Contains(ParamResource))
			{
				return SaveSharing(ParamResource, GetResourceForSharing(), true);
			}
			else if (_request.Contains(ParamPortfolioLinkTheme))
			{
				return SaveSharing("portfoliolinktheme", GetPortfolioLinkThemeForSharing(), true);
			}

			SetException("error.incompleteQuery");
			return false;
		}

		/// <summary>
		/// Mirrors SaveSharing with the same right-to-share check. Parsing in removal mode lets
		/// "all" through without SeeAll and passes true to the contact lookup.
		/// </summary>
		private bool DeleteSharing(string entityType, IDbObjectSharing entity, bool searchGlobally = false)
		{
			if (entity == null)
				return false;

			if (entity.CreatedBy != this._context.User.Id
				&& UserSharingFactory.GetResharePermission(_context, entityType, entity.Id, searchGlobally) < (int)UserSharingResharing.EnableResharing)
			{
				SetException("error.notAllowedToShareThisItem");
				return false;
			}

			IUserSharingBaseCollection sharings = GetContactsForSharing(entity, true);
			if (sharings == null)
				return false;

			// As when saving, an empty collection removes nothing and the current sharings are
			// still returned.
			if (sharings.Count != 0 && !entity.DeleteSharing(sharings))
			{
				String strMessage = "error.unhandleError";
				if (entity.LastException != null)
				{
					strMessage = entity.LastException.Message;
				}
				SetException(strMessage);
				return false;
			}
			IUserSharingCollection result = entity.GetSharings();

			SetSuccessOutput(result == null ? "[]" : result.ToCollectionBase().ToJSON());
			return true;
		}

		/// <summary>
		/// Same order and same searchGlobally choices as ExecuteSaveSharing, so a type is resolved
		/// alike for adding and removing.
		/// </summary>
		private bool ExecuteDeleteSharing()
		{
			if (!_request.Contains(ParamSharings))
			{
				SetException("error.expectedSharingsParameter");
				return false;
			}

			if (_request.Contains(ParamSubPopulation))
			{
				return DeleteSharing("subpopulation", GetSubPopulationForSharing());
			}
			else if (_request.Contains(ParamCalculatedQuestion))
			{
				return DeleteSharing("calculatedquestion", GetCalculatedQuestionForSharing());
			}
			else if (_request.Contains(ParamProfile))
			{
				return DeleteSharing(ParamProfile, GetProfileQuestionsForSharing());
			}
			else if (_request.Contains(ParamPortfolio))
			{
				return DeleteSharing(ParamPortfolio, GetPortfolioForSharing());
			}
			else if (_request.Contains(ParamSettings))
			{
				return DeleteSharing("xtabsettings", GetXTabSettingsForSharing(), true);
			}
			else if (_request.Contains(ParamTabStyle))
			{
				return DeleteSharing("tabstyle", GetTabStyleForSharing(), true);
			}
			else if (_request.Contains(ParamChartTemplate)
				|| _request.Contains(ParamChart))
			{
				return DeleteSharing("charttemplate", GetChartTemplateForSharing(), true);
			}
			else if (_request.Contains(ParamResource))
			{
				return DeleteSharing(ParamResource, GetResourceForSharing(), true);
			}
			else if (_request.Contains(ParamPortfolioLinkTheme))
			{
				return DeleteSharing("portfoliolinktheme", GetPortfolioLinkThemeForSharing(), true);
			}

			SetException("error.incompleteQuery");
			return false;
		}

		/// <summary>
		/// Needs a survey in the context; the state is built from the context by the factory and
		/// returned as JSON.
		/// </summary>
		private bool ExecuteGetSurveyStatus()
		{
			if (this._context.Survey == null)
			{
				SetException("error.cannotFoundSurvey");
				return false;
			}
			ISurveyState surveyState = SurveyFactory.GetSurveyState(this._context);
			SetSuccessOutput(surveyState.ToJSON());
			return true;
		}

		/// <summary>
		/// Access needs the properties/tabStyles right, and a missing authorization object counts
		/// as denied. IsVerbose chooses how much of each style is serialised.
		/// </summary>
		private bool ExecuteGetTabStyles()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "tabStyles"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}
			ITabStyleCollection tabStylesCollection = TabStyleFactory.GetCollection(this._context);

			if (tabStylesCollection == null)
			{
				SetException("error.cannotFoundListOfTabStyles");
				return false;
			}
			SetSuccessOutput(tabStylesCollection.ToJSON(this.IsVerbose()));
			return true;
		}

		/// <summary>
		/// A missing Id or an Id of 0 creates a new style; a non-numeric Id is rejected before any
		/// lookup. A nonzero Id must load a style whose Id is not 0.
		/// </summary>
		private bool ExecuteSaveTabStyle()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "tabStyles"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}

			int styleId = 0;
			ITabStyle tabStyle;

			if (this._request.Contains(ParamId))
			{
				String strStyleId = this._request[ParamId].ToString();
				if (MathUsefull.IsNumber(strStyleId))
				{
					styleId = Converter.ToInt(strStyleId);
				}
				else
				{
					SetException("error.invalidTabStyleId");
					return false;
				}
			}

			if (styleId != 0)
			{
				tabStyle = TabStyleFactory.GetTabStyle(this._context, styleId);
				if (tabStyle == null)
				{
					SetException("error.cannotFoundSpecifyTabStyle");
					return false;
				}
				if (tabStyle.Id == 0)
				{
					SetException("error.cannotFoundSpecifyTabStyle");
					return false;
				}
			}
			else
			{
				tabStyle = TabStyleFactory.GetTabStyle(this._context);
			}
			// ApplyTo is set on every save, replacing any value the existing style held.
			tabStyle.ApplyTo = (int)TabStyleApplyTo.TableThemeOrChart;
			if (this._request.Contains(ParamName))
			{
				tabStyle.Name = this._request[ParamName].ToString();
			}
			// The definition file is optional. An empty file name leaves the current definition as
			// it is.
			if (this._request.Files != null && this._request.Files.Count > 0 && this._request.Files[ParamDefinition] != null)
			{
				HttpPostedFile file = this._request.Files[ParamDefinition];

				if (file.FileName != "")
				{
					// The extension test is case-sensitive, so "theme.css" passes while
					// "THEME.CSS" is rejected.
					if (!file.FileName.EndsWith(".less") && !file.FileName.EndsWith(".css"))
					{
						SetException("error.invalidFileExtension");
						return false;
					}
					String definition = GetFileContent(file);
					// A null read is stored as an empty definition rather than null.
					if (definition == null) definition = "";
					tabStyle.Definition = definition;
				}
			}
			// On failure the style's LastException message becomes the error; on success the saved
			// style is returned in verbose form.
			if (tabStyle.Save())
			{
				SetSuccessOutput(tabStyle.ToJSON(true));
				return true;
			}
			else
			{
				SetException(tabStyle.LastException.Message);
				return false;
			}
		}
		/// <summary>
		/// Deleting needs a nonzero numeric Id; a missing Id yields the not-found error instead of
		/// creating anything.
		/// </summary>
		private bool ExecuteDeleteTabStyle()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "tabStyles"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}

			int styleId = 0;
			if (this._request.Contains(ParamId))
			{
				String strStyleId = this._request[ParamId].ToString();
				if (MathUsefull.IsNumber(strStyleId))
				{
					styleId = Converter.ToInt(strStyleId);
				}
				else
				{
					SetException("error.invalidTabStyleId");
					return false;
				}
			}
			if (styleId == 0)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return false;
			}
			ITabStyle tabStyle = TabStyleFactory.GetTabStyle(this._context, styleId);

			if (tabStyle == null)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return false;
			}
			if (tabStyle.Id == 0)
			{
				SetException("error.cannotFoundSpecifyTabStyle");
				return false;
			}
			// The response carries the deleted style's JSON in verbose form.
			if (tabStyle.Delete())
			{
				SetSuccessOutput(tabStyle.ToJSON(true));
				return true;
			}
			else
			{
				SetException(tabStyle.LastException.Message);
				return false;
			}
		}

		/// <summary>
		/// Same pattern as the tab style listing, guarded by the properties/resources right.
		/// </summary>
		private bool ExecuteGetResources()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "resources"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}
			IResourceCollection resourceCollection = ResourceFactory.GetCollection(this._context);

			if (resourceCollection == null)
			{
				SetException("error.cannotFoundListOfResources");
				return false;
			}
			SetSuccessOutput(resourceCollection.ToJSON(this.IsVerbose()));
			return true;
		}

		/// <summary>
		/// Uses the same properties/resources right as the listing. The name is changed only when
		/// supplied, so an update may send just a file.
		/// </summary>
		private bool ExecuteSaveResource()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "resources"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}

			int resourceId = 0;
			IResource resource;

			if (this._request.Contains(ParamId))
			{
				String strResourceId = this._request[ParamId].ToString();
				if (MathUsefull.IsNumber(strResourceId))
				{
					resourceId = Converter.ToInt(strResourceId);
				}
				else
				{
					SetException("error.invalidResourceId");
					return false;
				}
			}

			// An Id of 0 or no Id creates a new resource; a nonzero Id must resolve to an existing
			// resource that is not deleted.
			if (resourceId != 0)
			{
				resource = ResourceFactory.GetResource(this._context, resourceId);
				if (resource == null || resource.Id == 0 || resource.IsDeleted)
				{
					SetException("error.cannotFoundResource");
					return false;
				}
			}
			else
			{
				resource = ResourceFactory.GetResource(this._context);
			}
			if (this._request.Contains(ParamName))
			{
				resource.Name = this._request[ParamName].ToString();
			}
			// The uploaded file is the resource itself, binary or not, so its stream is handed over
			// as is rather than read as text; its name tells the library the type of the resource.
			// An empty file name leaves the existing content untouched.
			if (this._request.Files != null && this._request.Files.Count > 0 && this._request.Files[ParamDefinition] != null)
			{
				HttpPostedFile file = this._request.Files[ParamDefinition];
				if (file.FileName != "")
				{
					resource.SetFile(file.FileName, file.InputStream);
				}
			}
			if (resource.Save())
			{
				SetSuccessOutput(resource.ToJSON(true));
				return true;
			}
			else
			{
				SetException(resource.LastException.Message);
				return false;
			}
		}

		private bool ExecuteDeleteResource()
		{
			if (_context.Authorization == null
				|| !_context.Authorization.IsAccessible("properties", "resources"))
			{
				SetException("error.unauthorizedQuery");
				return false;
			}

			int resourceId = 0;
			if (this._request.Contains(ParamId))
			{
				String strResourceId = this._request[ParamId].ToString();
				if (MathUsefull.IsNumber(strResourceId))
				{
					resourceId = Converter.ToInt(strResourceId);
				}
				else
				{
					SetException("error.invalidResourceId");
					return false;
				}
			}
			// Delete requires a nonzero Id, so a missing Id fails here.
			if (resourceId == 0)
			{
				SetException("error.cannotFoundResource");
				return false;
			}
			IResource resource = ResourceFactory.GetResource(this._context, resourceId);

			// An already deleted resource is reported as not found instead of being deleted again.
			if (resource == null || resource.Id == 0 || resource.IsDeleted)
			{
				SetException("error.cannotFoundResource");
				return false;
			}
			// On success the deleted resource is returned in verbose form; on failure its
			// LastException message is reported.
			if (resource.Delete())
			{
				SetSuccessOutput(resource.ToJSON(true));
				return true;
			}
			else
			{
				SetException(resource.LastException.Message);
				return false;
			}
		}

		/// <summary>
		/// A context without a user is reported as an invalid authenticity token rather than as a
		/// missing user.
		/// </summary>
		private bool ExecuteGetUserInfo()
		{
			if (this._context.User == null)
			{
				SetException("error.invalidAuthenticityToken");
				return false;
			}
			SetSuccessOutput(this._context.User.ToJSON());
			return true;
		}

		/// <summary>
		/// Same steps as the subpopulation getter, for calculated questions: resolve the id, load,
		/// then reject it if deleted or from another survey.
		/// </summary>
		private ICalculatedQuestion GetCalculatedQuestionForSharing()
		{
			if (!_request.Contains(ParamCalculatedQuestion))
			{
				SetException("error.incompleteQuery");
				return null;
			}
			int calculatedQuestionId = GetId(Table.CalculatedQuestions, _request[ParamCalculatedQuestion].ToString());
			if (calculatedQuestionId <= 0)
			{
				SetException("error.cannotFoundSpecifyCalculatedQuestion");
				return null;
			}

			ICalculatedQuestion calculatedQuestion = CalculatedQuestionFactory.GetCalculatedQuestion(_context, calculatedQuestionId);
			if (calculatedQuestion == null)
			{
				SetException("error.cannotFoundSpecifyCalculatedQuestion");
				return null;
			}

			if (calculatedQuestion.IsDeleted || calculatedQuestion.SurveyId != _context.Survey.Id)
			{
				SetException("error.cannotFoundSpecifyCalculatedQuestion");
				return null;
			}

			return calculatedQuestion;
		}
	}
}
