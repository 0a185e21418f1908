// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class XTabSettingsFactory
    {
        public static IXTabSettingsCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        /// <summary>
        /// Loads the settings with the given id, or gives fresh settings when id is 0.
        /// </summary>
        public static IXTabSettings GetSettings(IContext context, int id = 0)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
