// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A list of portfolios, links, layouts or themes, each already in its JSON form.
    /// </summary>
    public class PortfolioJSONList : List<object>, IPortfolioCollection, IPortfolioLinkCollection, IPortfolioLinkLayoutCollection, IPortfolioLinkThemeCollection
    {
        public PortfolioJSONList(IEnumerable<object> items) : base(items)
        {
        }

        public string ToJSON()
        {
            return JSON.JsonEncode(this);
        }
    }
}
