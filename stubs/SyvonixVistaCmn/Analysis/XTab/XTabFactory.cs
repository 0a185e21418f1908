// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public static class XTabFactory
    {
        public static IXTab GetXTab(IContext context, IXTabDefinition definition)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IXTabDefinition GetDefinition(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IXTabDefinitionContext GetDefinitionContext(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
