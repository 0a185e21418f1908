// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// What a link's visitors may choose for one setting; its JSON is the shape savePortfolioLink
    /// reads ({visibility, selectionMode, default, allowed}). A visitor may pick only an allowed
    /// id, and none when the entity is not visible (visibility 0).
    /// </summary>
    public class PortfolioLinkEntity : IPortfolioLinkEntityBase
    {
        public PortfolioLinkEntity(Hashtable json)
        {
            json = json ?? new Hashtable();
            Visibility = (ePortfolioLinkEntityVisibility)Converter.ToInt(json["visibility"]);
            SelectionMode = (ePortfolioLinkEntitySelectionMode)Converter.ToInt(json["selectionMode"]);
            DefaultIds = Converter.ToInts(json["default"]);
            AllowedIds = Converter.ToInts(json["allowed"]);
            DefaultId = DefaultIds.Count > 0 ? DefaultIds[0] : -9999;
        }

        public ePortfolioLinkEntityVisibility Visibility { get; set; }
        public ePortfolioLinkEntitySelectionMode SelectionMode { get; set; }
        public int DefaultId { get; set; }
        public List<int> DefaultIds { get; private set; }
        public List<int> AllowedIds { get; private set; }

        public bool IsAllowed(int id)
        {
            return Visibility != 0 && AllowedIds.Contains(id);
        }

        public Hashtable ToHashtable()
        {
            return new Hashtable { { "visibility", (int)Visibility }, { "selectionMode", (int)SelectionMode }, { "default", DefaultIds }, { "allowed", AllowedIds } };
        }
    }
}
