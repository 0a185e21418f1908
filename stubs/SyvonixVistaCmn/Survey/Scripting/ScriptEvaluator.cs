// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.Scripting
{
    /// <summary>
    /// Runs a filter script (sub-populations, universes) on the interviews of the context's
    /// survey.
    /// </summary>
    public static class ScriptEvaluator
    {
        /// <summary>
        /// The ids of the context survey's interviews for which the script is true: all of them
        /// for an empty script, none for a script that does not compile.
        /// </summary>
        public static HashSet<int> SelectInterviews(IContext context, string script)
        {
            SyvonixScriptCompiler compiler = new SyvonixScriptCompiler(context);
            return compiler.Compile(string.IsNullOrWhiteSpace(script) ? "true" : script) ? compiler.Interviews : new HashSet<int>();
        }
    }
}
