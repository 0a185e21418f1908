// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.Scripting
{
    public static class SyvonixScriptAdaptorFactory
    {
        public static ISyvonixScriptAdapator GetAdaptor(IContext context)
        {
            return new SyvonixScriptAdaptor(context);
        }
    }
}
