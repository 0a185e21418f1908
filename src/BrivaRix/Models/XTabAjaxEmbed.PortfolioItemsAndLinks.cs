/*
 * Handles the portfolio-item and share-link requests of the cross-tab embed endpoint. Each Execute
 * method checks the "portfolios" permission on _context.Authorization, and the link handlers also
 * check "portfolioLinks". It then reads parameters from _request and resolves objects through
 * PortfolioFactory and related factories. On success it writes JSON with SetSuccessOutput and
 * returns true; on failure it records an error key with SetException and returns false.
 * GetPortfolioItem and GetPortfolioLink are shared lookups that set the exception themselves and
 * return null, so callers only return false. Saving a link runs a fixed chain of setters. Any
 * setter can stop the chain before Save, and most of them share SetPortfolioLinkEntity to parse a
 * hash of ids or names.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;

using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Security.Cryptography;
using SyvonixVistaCmn.Security.XSS;
using SyvonixVistaCmn.Assets;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Conditions;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.User;

using BrivaRix.Models;

namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        /// <summary>
        /// Finds the item an item request refers to, by id or by name, and ties a new item to its
        /// portfolio. A numeric portfolioItem value or the id parameter gives an id. A non-numeric
        /// portfolioItem value or the name parameter gives a name. The id wins when both are
        /// present. For example, portfolioItem="Sales" with id="12" loads item 12 and ignores the
        /// name. Name lookup only searches the portfolio given in the portfolio parameter, so a
        /// name without a portfolio fails.
        /// </summary>
        private IPortfolioItem GetPortfolioItem()
        {
            // -1 means no id was supplied; 0 is a real value that is later treated as a new item.
            int portfolioItemId = -1;
            string portfolioItemName = string.Empty;

            if (_request.Contains(ParamPortfolioItem))
            {
                // A non-numeric value here falls back to a name instead of failing, unlike the id
                // parameter below.
                if (MathUsefull.IsNumber(_request[ParamPortfolioItem].ToString()))
                    portfolioItemId = Converter.ToInt(_request[ParamPortfolioItem].ToString());
                else
                    portfolioItemName = _request[ParamPortfolioItem].ToString();
            }

            // The name parameter overrides a name from portfolioItem. ExecuteSavePortfolioItem
            // also assigns this same value as the item's name. So when no id is given, the name
            // both selects the item and is written back unchanged.
            if (_request.Contains(ParamName))
                portfolioItemName = _request[ParamName].ToString();

            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                // A non-numeric id is rejected outright rather than treated as a name.
                if (MathUsefull.IsNumber(idParam))
                    portfolioItemId = Converter.ToInt(idParam);
                else
                {
                    this.SetException("error.invalidPortfolioItemId");
                    return null;
                }
            }

            string portfolioName = string.Empty;
            IPortfolio portfolio = null;

            // The portfolio may come as a hash with optional id and name keys, or as a single
            // value resolved through GetId. In the hash form, a non-numeric id skips the lookup
            // and leaves portfolio null, which is then reported as not found.
            if (_request.Contains(ParamPortfolio))
            {
                int id;
                if (_request.IsHash(ParamPortfolio))
                {
                    Hashtable portfolioSettings = (Hashtable)_request[ParamPortfolio];
                    if (portfolioSettings.ContainsKey(ParamId) && MathUsefull.IsNumber(portfolioSettings[ParamId].ToString()))
                    {
                        id = Converter.ToInt(portfolioSettings[ParamId]);
                        // An id of 0 is passed through. The check further down treats a portfolio
                        // whose Id is 0 as not yet stored and, when saving an item, creates it
                        // from the hash's name.
                        portfolio = PortfolioFactory.GetPortfolio(this._context, id);
                    }
                    if (portfolioSettings.ContainsKey(ParamName))
                        portfolioName = portfolioSettings[ParamName].ToString();
                }
                else
                {
                    // GetId maps the value to a row of the Portfolios table. Only a positive
                    // result is loaded, so an unresolved value leaves portfolio null and fails
                    // just below.
                    id = this.GetId(Table.Portfolios, _request[ParamPortfolio].ToString());
                    if (id > 0)
                        portfolio = PortfolioFactory.GetPortfolio(this._context, id);
                }

                if (portfolio == null)
                {
                    this.SetException("error.cannotFoundPortfolio");
                    return null;
                }

                if (portfolio.IsDeleted)
                {
                    this.SetException("error.portfolioDeleted");
                    return null;
                }

                // Only the savePortfolioItem action stores an unsaved portfolio, with the name
                // from the hash, ApplyTo 1 and the current survey. This runs before the item
                // lookup, so a new item can be attached to the portfolio's new Id.
                if (portfolio.Id == 0 && _request[ParamAction].ToString() == "savePortfolioItem")
                {
                    portfolio.Name = portfolioName;
                    portfolio.ApplyTo = 1;
                    portfolio.SurveyId = _context.Survey.Id;
                    if (!portfolio.Save())
                    {
                        this.SetException(portfolio.LastException.Message);
                        return null;
                    }
                }
            }

            IPortfolioItem portfolioItem = null;

            // An explicit id is looked up globally through the factory, not within the portfolio's
            // items.
            if (portfolioItemId != -1)
            {
                portfolioItem = PortfolioFactory.GetPortfolioItem(this._context, portfolioItemId);
            }
            else if (portfolioItemName != string.Empty)
            {
                if (portfolio != null)
                {
                    // There is no break, so when several items share the name, the last one in
                    // portfolio.Items is used.
                    foreach (IPortfolioItem pItem in portfolio.Items)
                    {
                        if (pItem.Name == portfolioItemName)
                            portfolioItem = pItem;
                    }
                }
                else
                {
                    this.SetException("error.cannotFoundPortfolio");
                    return null;
                }
            }

            // Reached when neither id nor name was given, or when the name matched no item.
            if (portfolioItem == null)
            {
                this.SetException("error.cannotFoundPortfolioItem");
                return null;
            }

            // An item whose Id is 0 is new, and it can only be created inside a portfolio that is
            // already stored.
            if (portfolioItem.Id == 0)
            {
                // new PortfolioItem
                // adding this new portfolioItem to a portfolio
                if (portfolio == null || portfolio.Id == 0)
                {
                    this.SetException("error.cannotFoundPortfolio");
                    return null;
                }
            }

            // A new item takes its portfolio and survey here so that Save can place it; existing
            // items keep their own PortfolioId.
            if (portfolioItem.Id == 0 && portfolio != null && portfolio.Id != 0)
            {
                portfolioItem.PortfolioId = portfolio.Id;
                portfolioItem.SurveyId = _context.Survey.Id;

            }

            return portfolioItem;
        }

        /// <summary>
        /// Creates or updates one portfolio item. The item comes from GetPortfolioItem; then name,
        /// type and, when a definition parameter is sent, its content are applied. It is saved with
        /// a definition context that receives any temporary sub-populations. The reply is the saved
        /// item's JSON.
        /// </summary>
        private bool ExecuteSavePortfolioItem()
        {
            if (this._context.Authorization == null || this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            IPortfolioItem portfolioItem = GetPortfolioItem();
            if (portfolioItem == null)
                return false;

            // Created before the definition is read so that temporary sub-populations can be added
            // to it and handed to Save.
            IXTabDefinitionContext definitionContext = XTabFactory.GetDefinitionContext(_context);

            if (_request.Contains(ParamName))
                portfolioItem.Name = _request[ParamName].ToString();

            // Type codes are 1 for cross-tab, 3 for raw data and 0 for section page, so 2 is
            // rejected. Names are matched case-insensitively, e.g. "RawData" equals "rawdata". A
            // bad type stops the request before anything is saved.
            if (_request.Contains(ParamType))
            {
                string type = _request[ParamType].ToString();
                if (MathUsefull.IsNumber(type))
                {
                    switch (Converter.ToInt(type))
                    {
                        case 1: portfolioItem.Type = ePortfolioItemType.XTab; break;
                        case 3: portfolioItem.Type = ePortfolioItemType.RawData; break;
                        case 0: portfolioItem.Type = ePortfolioItemType.SectionPage; break;
                        default:
                            this.SetException("error.unsupportedType");
                            return false;
                    }
                }
                else
                {
                    switch (type.ToLowerInvariant())
                    {
                        case "xtab": portfolioItem.Type = ePortfolioItemType.XTab; break;
                        case "rawdata": portfolioItem.Type = ePortfolioItemType.RawData; break;
                        case "sectionpage": portfolioItem.Type = ePortfolioItemType.SectionPage; break;
                        default:
                            this.SetException("error.unsupportedType");
                            return false;
                    }
                }
            }

            // Without a definition parameter, only name and type change and the stored content is
            // kept.
            if (_request.Contains(ParamDefinition))
            {
                // All five parts are switched to Content loading before the new definition is
                // assigned and saved.
                portfolioItem.LoadingOptions["XTabSettings"] = ePortfolioItemLoadingType.Content;
                portfolioItem.LoadingOptions["TabStyle"] = ePortfolioItemLoadingType.Content;
                portfolioItem.LoadingOptions["ChartTemplate"] = ePortfolioItemLoadingType.Content;
                portfolioItem.LoadingOptions["SubPopulation"] = ePortfolioItemLoadingType.Content;
                portfolioItem.LoadingOptions["CalculatedQuestion"] = ePortfolioItemLoadingType.Content;

                // Must run before GetXTabDefinition and GetRawDataDefinition, which read the
                // definition from _request.
                _request.FlattenDefinition();

                if (portfolioItem.Type == ePortfolioItemType.XTab)
                {
                    // A null definition means the builder has already set the exception.
                    IXTabDefinition def = GetXTabDefinition(true);
                    if (def == null)
                        return false;
                    portfolioItem.Definition = def;
                }

                // The type checks are independent ifs, and each reads the type that may have just
                // been set from the type parameter in this same request.
                if (portfolioItem.Type == ePortfolioItemType.RawData)
                {
                    IRawDataDefinition definition = GetRawDataDefinition();
                    if (definition == null)
                        return false;
                    portfolioItem.RawDataDefinition = definition;
                }

                // The definition parameter holds HTML here. It is HTML-decoded first so that
                // encoded markup reaches RequestCleaner.Clean as markup.
                if (portfolioItem.Type == ePortfolioItemType.SectionPage && _request.Contains(ParamDefinition))
                    portfolioItem.SectionPageContent = RequestCleaner.Clean(Server.HtmlDecode(_request[ParamDefinition].ToString()));

                // _tempSubPops is shared state of this class; any sub-populations it holds are
                // added so that Save can store them with the item.
                if (_tempSubPops != null && _tempSubPops.Count > 0)
                {
                    foreach (ISubPopulation subPop in _tempSubPops)
                        definitionContext.AddSubPopulation(subPop);
                }
            }
            // Save reports failure through LastException, whose message becomes the error.
            if (portfolioItem.Save(definitionContext))
            {
                SyvonixVistaCmn.Survey.JSONQuestionSettings jsonQuestionSettings = new JSONQuestionSettings(this._syvonixScriptAdaptor, true, false, false)
                {
                    ShowProperties = true
                };
                // The reply uses the same JSON options as the delete handler.
                SyvonixVistaCmn.Survey.UserData.JSONPortfolioSettings jsonOptions = new JSONPortfolioSettings(true, false, jsonQuestionSettings, this.GetJsonXTabSettings(), this.GetRawDataSettings());
                SetSuccessOutput(portfolioItem.ToJSON(jsonOptions));
                return true;
            }

            this.SetException(portfolioItem.LastException.Message);
            return false;
        }

        /// <summary>
        /// Deletes the item chosen by GetPortfolioItem and replies with its JSON, built with the
        /// same options as a save.
        /// </summary>
        private bool ExecuteDeletePortfolioItem()
        {
            if (this._context.Authorization == null || this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            IPortfolioItem portfolioItem = GetPortfolioItem();
            if (portfolioItem == null)
                return false;

            if (portfolioItem.Delete())
            {
                SyvonixVistaCmn.Survey.JSONQuestionSettings jsonQuestionSettings = new JSONQuestionSettings(this._syvonixScriptAdaptor, true, false, false)
                {
                    ShowProperties = true
                };
                SyvonixVistaCmn.Survey.UserData.JSONPortfolioSettings jsonOptions = new JSONPortfolioSettings(true, false, jsonQuestionSettings, this.GetJsonXTabSettings(), this.GetRawDataSettings());
                SetSuccessOutput(portfolioItem.ToJSON(jsonOptions));
                return true;
            }

            this.SetException(portfolioItem.LastException.Message);
            return false;
        }

        /// <summary>
        /// Reorders items inside one portfolio. The items array names the items to move; exactly
        /// one of before or after names the reference item. Every check runs before
        /// MovePortfolioItems, so a bad parameter leaves the order untouched.
        /// </summary>
        private bool ExecuteMovePortfolioItems()
        {
            if (this._context.Authorization == null || this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            if (!_request.Contains(ParamPortfolio))
            {
                this.SetException("error.expectedPortfolioParam");
                return false;
            }

            if (!_request.Contains(ParamItems))
            {
                this.SetException("error.expectedItemsParam");
                return false;
            }

            // A single id or name is not accepted; the items parameter must be an array.
            if (!_request.IsArray(ParamItems))
            {
                this.SetException("error.invalidItemsParam");
                return false;
            }

            if (!_request.Contains(ParamBefore) && !_request.Contains(ParamAfter))
            {
                this.SetException("error.expectedBeforeOrAfterParam");
                return false;
            }

            // before and after together are ambiguous, so they are rejected rather than one taking
            // precedence.
            if (_request.Contains(ParamBefore) && _request.Contains(ParamAfter))
            {
                this.SetException("error.couldNotContainsBeforeAndAfter");
                return false;
            }

            // Unlike GetPortfolioItem, this parameter is a plain id or name only; a hash form is
            // not read here.
            int portfolioId = this.GetId(Table.Portfolios, _request[ParamPortfolio].ToString());
            if (portfolioId <= 0)
            {
                this.SetException("error.cannotFoundPortfolio");
                return false;
            }

            IPortfolio portfolio = PortfolioFactory.GetPortfolio(this._context, portfolioId);
            if (portfolio == null || portfolio.Id == 0 || portfolio.IsDeleted)
            {
                this.SetException("error.cannotFoundPortfolio");
                return false;
            }

            // With zero or one item there is nothing to reorder, so the current list is returned
            // without reading items or the reference.
            if (portfolio.Items.Count <= 1)
            {
                // nothing to move
                SetSuccessOutput(portfolio.Items.ToJSON());
                return true;
            }


            // Each entry is resolved only within this portfolio, so an item of another portfolio
            // counts as not found. A single miss aborts the move.
            ArrayList items = (ArrayList)_request[ParamItems];
            List<int> portfolioItemIds = new List<int>();

            foreach (IPortfolioItem item in items.Cast<object>().Select<object, IPortfolioItem>(idOrName => this.SearchPortfolioItem(portfolio.Items, idOrName)))
            {
                if (item == null)
                {
                    this.SetException("error.cannotFoundPortfolioItem");
                    return false;
                }
                portfolioItemIds.Add(item.Id);
            }

            // search reference
            IPortfolioItem reference = null;
            // Only the initial value; one of the two branches below always sets it, because one of
            // the parameters is known to be present.
            MoveDirection moveMode = MoveDirection.Before;

            if (_request.Contains(ParamBefore))
            {
                moveMode = MoveDirection.Before;
                switch (_request[ParamBefore].ToString().ToLowerInvariant())
                {
                    // "firstItem" and "lastItem" are keywords compared case-insensitively. As a
                    // result, an item named "FirstItem" can only be referenced by its id.
                    case "firstitem": reference = portfolio.Items[0]; break;
                    case "lastitem": reference = portfolio.Items[portfolio.Items.Count - 1]; break;
                    // The raw value is passed, so a JSON number reaches SearchPortfolioItem as a
                    // number and is matched by id.
                    default: reference = this.SearchPortfolioItem(portfolio.Items, _request[ParamBefore]); break;
                }
            }
            else if (_request.Contains(ParamAfter))
            {
                moveMode = MoveDirection.After;
                
                switch (_request[ParamAfter].ToString().ToLowerInvariant())
                {
                    case "firstitem": reference = portfolio.Items[0]; break;
                    case "lastitem": reference = portfolio.Items[portfolio.Items.Count - 1]; break;
                    default: reference = this.SearchPortfolioItem(portfolio.Items, _request[ParamAfter]); break;
                }
            }

            if (reference == null)
            {
                this.SetException("error.cannotFoundPortfolioItem");
                return false;
            }

            // The move is done by the portfolio with the collected ids; failure is read from its
            // LastException.
            if (!portfolio.MovePortfolioItems(portfolioItemIds, moveMode, reference))
            {
                this.SetException(portfolio.LastException.Message);
                return false;
            }

            SetSuccessOutput(portfolio.Items.ToJSON());
            return true;
        }

        /// <summary>
        /// Returns the first item in collection whose id or name matches. A numeric value is
        /// converted to an int id, e.g. 12.0 becomes 12. A string keeps the id at -1, so only names
        /// can match it. A number also matches a name equal to its text, e.g. 5 matches an item
        /// named "5". Returns null when nothing matches.
        /// </summary>
        private IPortfolioItem SearchPortfolioItem(IBasicList<IPortfolioItem> collection, object idOrName)
        {
            int portfolioItemId = -1;
            string portfolioItemName = idOrName.ToString();

            // JSON numbers reach this method as doubles, hence the cast before converting.
            if (IsNumber(idOrName))
                portfolioItemId = Convert.ToInt32((double)idOrName);

            foreach (IPortfolioItem portfolioItem in collection)
            {
                if (portfolioItem.Id == portfolioItemId || portfolioItem.Name == portfolioItemName)
                    return portfolioItem;
            }
            return null;
        }

        /// <summary>
        /// Returns the list of available link layouts, for example to fill a layout choice.
        /// </summary>
        private bool ExecuteGetPortfolioLinkLayouts()
        {
            if (this._context.Authorization == null || this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            // The factory returning null has no specific error key, so the generic one is used.
            IPortfolioLinkLayoutCollection collection = PortfolioFactory.GetLayoutCollection(this._context);
            if (collection == null)
            {
                this.SetException("error.unhandleError");
                return false;
            }

            SetSuccessOutput(collection.ToJSON());
            return true;
        }

        /// <summary>
        /// Resolves the share link a link request targets. A visitor authenticated by a link always
        /// gets that link, and both the permission check and the id parameter are skipped.
        /// Otherwise the id must be numeric. Id 0 yields a new unsaved link for the current survey
        /// only when createWhenNotExist is true. Any other id must load a link of the current
        /// survey.
        /// </summary>
        private IPortfolioLink GetPortfolioLink(bool createWhenNotExist = false)
        {
            if (this._context.Authentication == AuthenticationType.PortfolioLink)
            {
                if (this._context.PortfolioLink != null)
                    return this._context.PortfolioLink;
                this.SetException("error.cannotFoundSpecifyPortfolioLink");
                return null;
            }

            if (this._context.Authorization == null || this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return null;
            }

            if (!_request.Contains(ParamId))
            {
                this.SetException("error.cannotFoundSpecifyPortfolioLink");
                return null;
            }

            int id;
            string idStr = _request[ParamId].ToString();
            if (MathUsefull.IsNumber(idStr))
                id = Converter.ToInt(idStr);
            else
            {
                this.SetException("error.invalidPortfolioLinkId");
                return null;
            }

            if (id == 0)
            {
                if (createWhenNotExist)
                {
                    IPortfolioLink newPortfolioLink = PortfolioFactory.GetPortfolioLink(this._context);
                    newPortfolioLink.SurveyId = this._context.Survey.Id;
                    return newPortfolioLink;
                }
                else
                {
                    this.SetException("error.cannotFoundSpecifyPortfolioLink");
                    return null;
                }
            }

            IPortfolioLink portfolioLink = PortfolioFactory.GetPortfolioLink(this._context, id);
            if (portfolioLink == null)
            {
                this.SetException("error.cannotFoundSpecifyPortfolioLink");
                return null;
            }

            // A link of another survey is reported exactly like a missing one, so the reply does
            // not reveal that it exists.
            if (portfolioLink.SurveyId != this._context.Survey.Id)
            {
                this.SetException("error.cannotFoundSpecifyPortfolioLink");
                return null;
            }

            return portfolioLink;
        }

        /// <summary>
        /// Returns one link's JSON. The permission checks are those of GetPortfolioLink: only
        /// "portfolios", and none for a link-authenticated visitor.
        /// </summary>
        private bool ExecuteGetPortfolioLink()
        {
            IPortfolioLink portfolioLink = this.GetPortfolioLink();
            if (portfolioLink == null)
                return false;

            SetSuccessOutput(portfolioLink.ToJSON());
            return true;
        }

        /// <summary>
        /// Listing requires both the "portfolioLinks" and the "portfolios" permission.
        /// </summary>
        private bool ExecuteGetPortfolioLinks()
        {
            if (this._context.Authorization == null ||
                this._context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None ||
                this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            IPortfolioLinkCollection collection = PortfolioFactory.GetPortfolioLinkCollection(this._context);
            if (collection == null)
            {
                this.SetException("error.cannotFoundListOfPortfolioLinks");
                return false;
            }

            SetSuccessOutput(collection.ToJSON());
            return true;
        }

        /// <summary>
        /// Creates or updates a share link; id 0 creates one through GetPortfolioLink(true). Each
        /// sent parameter is validated and assigned in turn, and any failure returns before Save.
        /// Values already assigned then stay only on the in-memory link. Parameters that are not
        /// sent keep the link's current values.
        /// </summary>
        private bool ExecuteSavePortfolioLink()
        {
            if (this._context.Authorization == null ||
                this._context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None ||
                this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            IPortfolioLink portfolioLink = this.GetPortfolioLink(true);
            if (portfolioLink == null)
                return false;

            if (_request.Contains(ParamName))
                portfolioLink.Name = _request[ParamName].ToString();

            if (_request.Contains(ParamDescription))
                portfolioLink.Description = _request[ParamDescription].ToString();

            // Handled before the default item so that the check below compares against the
            // portfolio chosen in this same request.
            if (_request.Contains(ParamPortfolio))
            {
                int portfolioId = this.GetId(Table.Portfolios, _request[ParamPortfolio].ToString());
                if (portfolioId == 0)
                {
                    this.SetException("error.cannotFoundPortfolio");
                    return false;
                }

                IPortfolio portfolio = PortfolioFactory.GetPortfolio(this._context, portfolioId);
                // The loaded id must equal the requested one, which rejects a factory result for a
                // different or new portfolio.
                if (portfolio == null || portfolio.Id != portfolioId || portfolio.IsDeleted)
                {
                    this.SetException("error.cannotFoundPortfolio");
                    return false;
                }

                portfolioLink.PortfolioId = portfolio.Id;
            }

            if (_request.Contains(ParamDefaultPortfolioItem))
            {
                int portfolioItemId = this.GetId(Table.PortfolioItems, _request[ParamDefaultPortfolioItem].ToString());

                if (portfolioItemId == 0)
                {
                    this.SetException("error.cannotFoundPortfolioItem");
                    return false;
                }

                IPortfolioItem portfolioItem = PortfolioFactory.GetPortfolioItem(this._context, portfolioItemId);
                if (portfolioItem == null || portfolioItem.Id != portfolioItemId || portfolioItem.IsDeleted)
                {
                    this.SetException("error.cannotFoundPortfolioItem");
                    return false;
                }

                // The default item must belong to the link's portfolio. With the portfolio set
                // just above, both can change in one request.
                if (portfolioItem.PortfolioId != portfolioLink.PortfolioId)
                {
                    this.SetException("error.invalidPortfolioItemId");
                    return false;
                }

                portfolioLink.DefaultPortfolioItemId = portfolioItem.Id;
            }

            if (_request.Contains(ParamLinkId))
            {
                string linkId = _request[ParamLinkId].ToString();

                // The length check comes first, so the link id must be 3 to 25 characters.
                if (linkId.Length > 25 || linkId.Length < 3)
                {
                    this.SetException("error.invalidPortfolioLinkIdFormat");
                    return false;
                }

                // Only letters, digits and hyphens, in any case, are allowed: "Q3-report" passes,
                // while "my link" fails because of the space.
                System.Text.RegularExpressions.Regex linkIdRegex = new System.Text.RegularExpressions.Regex("^([a-z0-9-]+)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                if (!linkIdRegex.IsMatch(linkId))
                {
                    this.SetException("error.invalidPortfolioLinkIdFormat");
                    return false;
                }

                portfolioLink.LinkId = linkId;
            }
            
            if (_request.Contains(ParamExpireAt))
            {
                // "0" clears the expiry; any other value must be an ISO date. It is stored as an
                // OLE Automation date number, the format ExpireAt holds.
                if (_request[ParamExpireAt].ToString() == "0")
                    portfolioLink.ExpireAt = 0;
                else if (Converter.TryFromIsoDate(_request[ParamExpireAt].ToString(), out DateTime expireTime))
                    portfolioLink.ExpireAt = expireTime.ToOADate();
                else
                {
                    this.SetException("error.invalidDateFormat");
                    return false;
                }
            }

            if (_request.Contains(ParamLayout))
            {
                // Layout and theme use the same pattern as the portfolio: resolve through GetId,
                // then require a loaded, matching, non-deleted row.
                int layoutId = this.GetId(Table.PortfolioLinksLayouts, _request[ParamLayout].ToString());
                if (layoutId == 0)
                {
                    this.SetException("error.cannotFoundLayout");
                    return false;
                }

                IPortfolioLinkLayout portfolioLinkLayout = PortfolioFactory.GetLayout(this._context, layoutId);
                if (portfolioLinkLayout == null || portfolioLinkLayout.Id != layoutId || portfolioLinkLayout.IsDeleted)
                {
                    this.SetException("error.cannotFoundLayout");
                    return false;
                }

                portfolioLink.LayoutId = portfolioLinkLayout.Id;
            }

            if (_request.Contains(ParamTheme))
            {
                int themeId = this.GetId(Table.PortfolioLinksThemes, _request[ParamTheme].ToString());
                if (themeId == 0)
                {
                    this.SetException("error.cannotFoundTheme");
                    return false;
                }

                IPortfolioLinkTheme portfolioLinkTheme = PortfolioFactory.GetTheme(this._context, themeId);
                if (portfolioLinkTheme == null || portfolioLinkTheme.Id != themeId || portfolioLinkTheme.IsDeleted)
                {
                    this.SetException("error.cannotFoundTheme");
                    return false;
                }

                portfolioLink.ThemeId = portfolioLinkTheme.Id;
            }

            // Each setter returns true when its parameter is absent, so only the parts that are
            // sent change. The first failure stops the chain before Save.
            if (!this.SetPortfolioLinkResources(portfolioLink))
                return false;

            if (!this.SetPortfolioLinkSubPopulationEntity(portfolioLink))
                return false;

            if (!this.SetPortfolioLinkLevelEntity(portfolioLink))
                return false;

            if (!this.SetPortfolioLinkWavesEntity(portfolioLink))
                return false;

            // The same method serves rows, columns and edges; the parameter constant chooses which
            // entity of the link it fills.
            if (!this.SetPortfolioLinkProfileEntity(portfolioLink, ParamProfileRows))
                return false;

            if (!this.SetPortfolioLinkProfileEntity(portfolioLink, ParamProfileColumns))
                return false;

            if (!this.SetPortfolioLinkProfileEntity(portfolioLink, ParamProfileEdges))
                return false;

            // A failed save is reported from LastException, as for items.
            if (portfolioLink.Save())
            {
                SetSuccessOutput(portfolioLink.ToJSON());
                return true;
            }

            this.SetException(portfolioLink.LastException.Message);
            return false;
        }

        /// <summary>
        /// Replaces the link's resources when a resources hash is sent; a missing parameter, or one
        /// that is not a hash, leaves them as they were. Every value must be a hash. Keys that
        /// PortfolioLinkResourceKeys does not accept are skipped, but their values must still be
        /// hashes. Some keys need a resource id of an existing, non-deleted resource, and some need
        /// their action to be a URL.
        /// </summary>
        private bool SetPortfolioLinkResources(IPortfolioLink portfolioLink)
        {
            if (!_request.Contains(ParamResources) || !_request.IsHash(ParamResources))
                return true;

            // The list is cleared before any entry is checked, so every resource must be sent
            // again on each update. If an entry fails, the link in memory stays partly rebuilt,
            // but ExecuteSavePortfolioLink does not save it.
            portfolioLink.Resources.Clear();

            Hashtable resources = (Hashtable)_request[ParamResources];
            foreach (string key in resources.Keys)
            {
                // The hash check runs before the key check, so an unknown key with a non-hash
                // value still fails the request.
                if (!IsHash(resources[key]))
                {
                    this.SetException("error.invalidPortfolioResourceFormat");
                    return false;
                }

                if (PortfolioLinkResourceKeys.IsAvailableKey(key))
                {
                    Hashtable resource = (Hashtable)resources[key];
                    IPortfolioLinkResource portfolioLinkResource = PortfolioFactory.GetPortfolioLinkResource(this._context);
                    portfolioLinkResource.Key = key;

                    if (PortfolioLinkResourceKeys.IsRequireResourceId(key))
                    {
                        if (!resource.ContainsKey(ParamResource))
                        {
                            this.SetException("error.expectedResourceParam");
                            return false;
                        }

                        if (!IsNumber(resource[ParamResource]))
                        {
                            this.SetException("error.invalidResourceParam");
                            return false;
                        }

                        // JSON numbers arrive as doubles and are converted to an int id, e.g. 42.0
                        // becomes 42.
                        int resourceId = Convert.ToInt32((double)resource[ParamResource]);

                        IResource resourceObject = ResourceFactory.GetResource(this._context, resourceId);

                        if (resourceObject == null || resourceObject.Id == 0 || resourceObject.IsDeleted)
                        {
                            this.SetException("error.cannotFoundResource");
                            return false;
                        }

                        portfolioLinkResource.ResourceId = resourceObject.Id;
                    }

                    // Title and action are optional; when they are missing, the new resource keeps
                    // whatever values the factory gave it.
                    if (resource.ContainsKey(ParamTitle))
                        portfolioLinkResource.Title = resource[ParamTitle].ToString();

                    if (resource.ContainsKey(ParamAction))
                    {
                        string action = resource[ParamAction].ToString();
                        if (PortfolioLinkResourceKeys.IsRequireUrlFormatAction(key))
                        {
                            Uri uri;
                            // Relative or absolute URLs are accepted if well formed:
                            // "reports/summary" passes, while "a b" fails because of the unescaped
                            // space.
                            if (!Uri.TryCreate(action, System.UriKind.RelativeOrAbsolute, out uri) || !uri.IsWellFormedOriginalString())
                            {
                                this.SetException("error.invalidUrlFormat");
                                return false;
                            }
                        }
                        portfolioLinkResource.Action = action;

                    }

                    portfolioLink.Resources.Add(portfolioLinkResource);
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the share link found by GetPortfolioLink. On success it returns the deleted
        /// link's JSON.
        /// </summary>
        private bool ExecuteDeletePortfolioLink()
        {
            if (this._context.Authorization == null ||
                this._context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None ||
                this._context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                this.SetException("error.unauthorizedQuery");
                return false;
            }

            IPortfolioLink portfolioLink = this.GetPortfolioLink();
            if (portfolioLink == null)
                return false;

            // A link-authenticated visitor's context link can reach this point, so a link that is
            // new or already deleted is rejected here.
            if (portfolioLink.Id == 0 || portfolioLink.IsDeleted)
            {
                this.SetException("error.cannotFoundSpecifyPortfolioLink");
                return false;
            }

            if (portfolioLink.Delete())
            {
                SetSuccessOutput(portfolioLink.ToJSON());
                return true;
            }

            this.SetException(portfolioLink.LastException.Message);
            return false;
        }

        /// <summary>
        /// Sets which sub-populations a link visitor may pick (subPopulation parameter). Values are
        /// ids or names of sub-populations of this survey; the first default is always applied.
        /// </summary>
        private bool SetPortfolioLinkSubPopulationEntity(IPortfolioLink portfolioLink)
        {
            // GetXTabSubPopulation resolves the id or name; a null result makes
            // SetPortfolioLinkEntity fail with the sub-population error.
            return this.SetPortfolioLinkEntity(portfolioLink.SubPopulationEntity, ParamSubPopulation, "error.cannotFoundSpecifySubPopulation", value =>
            {
                ISubPopulation subPopulation = this.GetXTabSubPopulation(value);
                return subPopulation == null ? (int?)null : subPopulation.Id;
            });
        }

        /// <summary>
        /// Sets which levels a link visitor may pick (level parameter). Values are level ids or
        /// captions.
        /// </summary>
        private bool SetPortfolioLinkLevelEntity(IPortfolioLink portfolioLink)
        {
            return this.SetPortfolioLinkEntity(portfolioLink.LevelEntity, ParamLevel, "error.cannotFoundSpecifyLevel", value =>
            {
                // GetLevel resolves the value; the lambda only converts its result into a nullable
                // id.
                ILoopLevel level = this.GetLevel(value);
                return level == null ? (int?)null : level.Id;
            });
        }

        /// <summary>
        /// Sets the waves a link selects by default (waves parameter). Values are wave ids or names.
        /// </summary>
        private bool SetPortfolioLinkWavesEntity(IPortfolioLink portfolioLink)
        {
            if (!_request.Contains(ParamWaves))
                return true;

            // The wave list is loaded once, and only when the parameter is sent. The lambda then
            // searches it for every value.
            IWaveCollection waves = WaveFactory.GetCollection(this._context);
            if (waves == null)
            {
                this.SetException("error.cannotFoundListOfWaves");
                return false;
            }

            return this.SetPortfolioLinkEntity(portfolioLink.WavesEntity, ParamWaves, "error.cannotFoundSpecifyWave", value =>
            {
                foreach (IWave wave in waves)
                {
                    // The id is compared as invariant text. So 7, which arrives as 7.0 and becomes
                    // "7", matches wave 7, but "07" does not. Names must match exactly, including
                    // case.
                    if (wave.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) == value || wave.Name == value)
                        return wave.Id;
                }
                return null;
            });
        }

        /// <summary>
        /// Sets which question profiles a link visitor may use for rows, columns or edges
        /// (profileRows, profileColumns or profileEdges parameter). Values are profile ids or names
        /// of this survey. With "param" visibility the first allowed profile holds the questions
        /// the visitor may pick from.
        /// </summary>
        private bool SetPortfolioLinkProfileEntity(IPortfolioLink portfolioLink, string profileParam)
        {
            IPortfolioLinkEntityBase entity;
            // The case labels are the same constants the three callers pass, so the default branch
            // is not reached from ExecuteSavePortfolioLink.
            switch (profileParam)
            {
                case ParamProfileRows: entity = portfolioLink.ProfileRowsEntity; break;
                case ParamProfileColumns: entity = portfolioLink.ProfileColumnsEntity; break;
                case ParamProfileEdges: entity = portfolioLink.ProfileEdgesEntity; break;
                default:
                    this.SetException("error.unhandleError");
                    return false;
            }

            return this.SetPortfolioLinkEntity(entity, profileParam, "error.cannotFoundSpecifyProfile", value =>
            {
                // GetId resolves the id or name against the ProfileQuestions table; 0 means
                // unknown.
                int profileId = this.GetId(Table.ProfileQuestions, value);
                if (profileId == 0)
                    return null;

                IProfileQuestions profile = ProfileQuestionsFactory.GetProfile(this._context, profileId);
                // A profile that is deleted, or that belongs to another survey, is treated as
                // unknown.
                if (profile == null || profile.Id == 0 || profile.IsDeleted || profile.SurveyId != this._context.Survey.Id)
                    return null;

                return profile.Id;
            });
        }

        /// <summary>
        /// Replaces one entity of a link when its parameter is sent, as a hash with the optional
        /// keys "visibility" (0, 1 or "param", 2 or "paramProfile"), "selectionMode" (0, or 1 or
        /// "single"), "default" (one value or an array) and "allowed" (an array). A missing key
        /// resets its setting (visibility 0, mode 0, no default (-9999), nothing allowed). If the
        /// parameter is missing the entity is kept. resolveId turns one value into an id, or null
        /// when that value is unknown.
        /// </summary>
        private bool SetPortfolioLinkEntity(IPortfolioLinkEntityBase entity, string param, string notFoundError, Func<string, int?> resolveId)
        {
            if (!_request.Contains(param))
                return true;

            if (!_request.IsHash(param))
            {
                this.SetException("error.invalidPortfolioLinkEntityFormat");
                return false;
            }

            Hashtable settings = (Hashtable)_request[param];

            // A missing key keeps the 0 value, so an update that omits visibility resets it to 0
            // rather than keeping the stored one.
            ePortfolioLinkEntityVisibility visibility = 0;
            if (settings.ContainsKey("visibility") && !TryParsePortfolioLinkEntityEnum(settings["visibility"], out visibility))
            {
                this.SetException("error.invalidPortfolioLinkEntityVisibility");
                return false;
            }

            ePortfolioLinkEntitySelectionMode selectionMode = 0;
            if (settings.ContainsKey("selectionMode") && !TryParsePortfolioLinkEntityEnum(settings["selectionMode"], out selectionMode))
            {
                this.SetException("error.invalidPortfolioLinkEntitySelectionMode");
                return false;
            }

            // Both lists are resolved before the entity is touched, so an unknown value leaves it
            // as it was.
            List<int> defaultIds = new List<int>();
            List<int> allowedIds = new List<int>();
            string[] keys = { "default", "allowed" };
            foreach (string key in keys)
            {
                // A null value is treated like a missing key and leaves that list empty.
                if (!settings.ContainsKey(key) || settings[key] == null)
                    continue;

                // A single value is wrapped in a list, so "default": 4 and "default": [4] are
                // handled alike.
                ArrayList values = new ArrayList();
                if (IsArray(settings[key]))
                    values = (ArrayList)settings[key];
                else
                    values.Add(settings[key]);

                List<int> ids = key == "default" ? defaultIds : allowedIds;
                foreach (object value in values)
                {
                    // Hashes and arrays are not ids or names.
                    int? id = (IsString(value) || IsNumber(value)) ? resolveId(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)) : null;
                    if (id == null)
                    {
                        this.SetException(notFoundError);
                        return false;
                    }
                    // Duplicates are dropped and first-seen order is kept. For example, default
                    // [4, "Total", 4], with "Total" resolving to 9, gives [4, 9] and DefaultId 4.
                    if (!ids.Contains(id.Value))
                        ids.Add(id.Value);
                }
            }

            // Only reached after every value has resolved; the entity's fields are then all
            // replaced together.
            entity.Visibility = visibility;
            entity.SelectionMode = selectionMode;
            entity.DefaultId = defaultIds.Count > 0 ? defaultIds[0] : -9999;
            entity.DefaultIds.Clear();
            entity.DefaultIds.AddRange(defaultIds);
            entity.AllowedIds.Clear();
            entity.AllowedIds.AddRange(allowedIds);
            return true;
        }

        /// <summary>
        /// Reads an entity enum from its number or its name (case-insensitive). 0 (unset) and the
        /// named values are accepted, anything else is not.
        /// </summary>
        private static bool TryParsePortfolioLinkEntityEnum<T>(object value, out T result) where T : struct
        {
            // Enum.TryParse also accepts numeric text, so any integer would parse. That is why the
            // last line keeps only 0 and defined values: "param" or "1" pass, "5" is rejected, and
            // 1.5 fails to parse at all.
            result = default(T);
            // Hashes and arrays cannot name an enum value, so they fail before parsing.
            if (!IsString(value) && !IsNumber(value))
                return false;

            if (!Enum.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), true, out result))
                return false;

            // 0 is accepted even when no member has that value, because it stands for the unset
            // default.
            return Convert.ToInt32(result) == 0 || Enum.IsDefined(typeof(T), result);
        }
    }
}
