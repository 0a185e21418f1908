// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public static class MergeOptionsFactory
    {
        public static IMergeOptionsHeader GetHeader(string name, string left, string center, string right)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
