// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey.Scripting
{
    /// <summary>
    /// Each kind of script (calculated response, cleanup, filter or calculated question,
    /// calculation) is checked and run by the one script language of the survey.
    /// </summary>
    public static class ScriptCompilerFactory
    {
        public static IScriptCompiler GetCalculatedResponseCompiler(IContext context, int questionId)
        {
            return new SyvonixScriptCompiler(context);
        }

        public static IScriptCompiler GetCleanupScriptCompiler(IContext context)
        {
            return new SyvonixScriptCompiler(context);
        }

        public static IScriptCompiler GetDefaultSyvonixScriptCompiler(IContext context, int questionId, bool option)
        {
            return new SyvonixScriptCompiler(context);
        }

        public static IScriptCompiler GetCalculationCompiler(IContext context, ICalculationCollection calculations, int index)
        {
            return new SyvonixScriptCompiler(context);
        }
    }
}
