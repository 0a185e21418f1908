// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey.Scripting
{
    public static class ScriptCompilerFactory
    {
        public static IScriptCompiler GetCalculatedResponseCompiler(IContext context, int questionId)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static IScriptCompiler GetCleanupScriptCompiler(IContext context)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static IScriptCompiler GetDefaultSyvonixScriptCompiler(IContext context, int questionId, bool option)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static IScriptCompiler GetCalculationCompiler(IContext context, ICalculationCollection calculations, int index)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
