// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Layout
{
    /// <summary>
    /// The tab styles or chart templates the user sees: its own and those shared with it.
    /// </summary>
    public class LayoutItemCollection : ITabStyleCollection, IChartTemplateCollection
    {
        private readonly List<LayoutItem> _items;

        public LayoutItemCollection(IEnumerable<LayoutItem> items)
        {
            _items = items.ToList();
        }

        public string ToJSON(bool verbose)
        {
            return JSON.JsonEncode(new ArrayList(_items.Select(i => i.ToHashtable(verbose)).ToList()));
        }
    }
}
