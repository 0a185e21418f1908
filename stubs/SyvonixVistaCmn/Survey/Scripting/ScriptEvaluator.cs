// Stand-in for the missing SyvonixVistaCmn library.
using System;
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
        /// The ids of the context survey's interviews for which the script is true.
        /// </summary>
        public static HashSet<int> SelectInterviews(IContext context, string script)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
