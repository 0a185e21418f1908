// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Analysis.RawData
{
    public static class RawDataFactory
    {
        public static IRawDataDefinition GetDefinition(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IRawDataSettings GetRawDataSettings()
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IRawData GetRawData(IContext context, IRawDataDefinition definition, IRawDataSettings settings)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
