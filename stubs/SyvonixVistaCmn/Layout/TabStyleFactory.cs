// Stand-in for the missing SyvonixVistaCmn library.
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Layout
{
    public static class TabStyleFactory
    {
        /// <summary>
        /// The tab style of this id (deleted or not; null when there is none), or a new one when
        /// id is 0.
        /// </summary>
        public static ITabStyle GetTabStyle(IContext context, int id = 0)
        {
            DbObjectComposite row = id == 0 ? new DbObjectComposite(context, Table.TabStyles) : DbObjectComposite.Load(context, Table.TabStyles, id);
            return row == null ? null : new TabStyle(row);
        }

        public static ITabStyleCollection GetCollection(IContext context)
        {
            return new LayoutItemCollection(DbEntity.LoadVisible(context, Table.TabStyles).Select(row => new TabStyle(row)));
        }
    }
}
