// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// One resource of a link's page (PortfolioLinkResourceKeys names them): an uploaded
    /// resource, a title and an action (a URL for some keys).
    /// </summary>
    public class PortfolioLinkResource : IPortfolioLinkResource
    {
        public PortfolioLinkResource(string key = null, Hashtable json = null)
        {
            json = json ?? new Hashtable();
            Key = key;
            ResourceId = Converter.ToInt(json["resource"]);
            Title = json["title"] as string;
            Action = json["action"] as string;
        }

        public string Key { get; set; }
        public int ResourceId { get; set; }
        public string Title { get; set; }
        public string Action { get; set; }

        /// <summary>
        /// The shape savePortfolioLink reads under the resource's key (a missing title or action
        /// left out).
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable json = new Hashtable { { "resource", ResourceId } };
            if (Title != null)
            {
                json["title"] = Title;
            }
            if (Action != null)
            {
                json["action"] = Action;
            }
            return json;
        }
    }
}
