// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The items of a portfolio. A token that names one item shows that item alone.
    /// </summary>
    public class PortfolioItemCollection : List<IPortfolioItem>, IPortfolioItemCollection
    {
        public PortfolioItemCollection(IEnumerable<IPortfolioItem> items) : base(items)
        {
        }

        public string ToJSON(JSONPortfolioSettings settings = null)
        {
            return JSON.JsonEncode(ToList(settings));
        }

        public List<object> ToList(JSONPortfolioSettings settings)
        {
            object item = settings != null && settings.OnlyWithToken && settings.TokenOptions != null ? settings.TokenOptions["portfolioItem"] : null;
            return this.Where(i => item == null || i.Id == Core.Converter.ToInt(item)).Select(i => (object)((PortfolioItem)i).ToHashtable(settings)).ToList();
        }
    }
}
