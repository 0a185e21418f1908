// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public static class XTabFactory
    {
        public static IXTab GetXTab(IContext context, IXTabDefinition definition)
        {
            return new XTab(context, (XTabDefinition)definition);
        }

        /// <summary>
        /// A new definition with no questions, from the user's survey settings.
        /// </summary>
        public static IXTabDefinition GetDefinition(IContext context)
        {
            return new XTabDefinition(context);
        }

        public static IXTabDefinitionContext GetDefinitionContext(IContext context)
        {
            return new XTabDefinitionContext();
        }
    }
}
