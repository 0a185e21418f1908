// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Layout
{
    public static class TabStyleFactory
    {
        public static ITabStyle GetTabStyle(IContext context, int id = 0)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static ITabStyleCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
