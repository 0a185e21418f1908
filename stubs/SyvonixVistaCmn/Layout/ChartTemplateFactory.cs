// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Layout
{
    public static class ChartTemplateFactory
    {
        public static IChartTemplate GetChartTemplate(IContext context, int id = 0)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IChartTemplate GetNoChart()
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IChartTemplate GetChartAJAXTemplate(IContext context, string definition)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IChartTemplateCollection GetChartTemplateCollection(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
