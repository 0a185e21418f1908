// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class CalculationFactory
    {
        public static ICalculation GetCalculation(IContext context, int code, IXTabSettings settings)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static ICalculationCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static ICalculationCollection GetStandardCollection(IContext context, eCalculationCollectionType type)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static ICalculationCollection GetDefaultCollection(IContext context)
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }

        public static IConditionalFormatting GetConditionalFormatting()
        {
            throw new NotImplementedException("Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews");
        }
    }
}
