// Stand-in for the missing SyvonixVistaCmn library.
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Layout
{
    public static class ChartTemplateFactory
    {
        /// <summary>
        /// The chart template of this id (deleted or not; null when there is none), or a new one,
        /// whose definition is the empty JSON object {}, when id is 0.
        /// </summary>
        public static IChartTemplate GetChartTemplate(IContext context, int id = 0)
        {
            if (id == 0)
            {
                return new ChartTemplate(new DbObjectComposite(context, Table.ChartTemplates)) { Definition = "{}" };
            }
            DbObjectComposite row = DbObjectComposite.Load(context, Table.ChartTemplates, id);
            return row == null ? null : new ChartTemplate(row);
        }

        /// <summary>
        /// "No chart": a template of id 0 that is never saved.
        /// </summary>
        public static IChartTemplate GetNoChart()
        {
            return new ChartTemplate(new DbObjectComposite(null, Table.ChartTemplates));
        }

        /// <summary>
        /// An unsaved template with the definition a request gives ({} when empty).
        /// </summary>
        public static IChartTemplate GetChartAJAXTemplate(IContext context, string definition)
        {
            IChartTemplate template = GetChartTemplate(context);
            template.Definition = string.IsNullOrEmpty(definition) ? "{}" : definition;
            return template;
        }

        public static IChartTemplateCollection GetChartTemplateCollection(IContext context)
        {
            return new LayoutItemCollection(DbEntity.LoadVisible(context, Table.ChartTemplates).Select(row => new ChartTemplate(row)));
        }
    }
}
