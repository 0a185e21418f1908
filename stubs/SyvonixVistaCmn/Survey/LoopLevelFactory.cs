// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class LoopLevelFactory
    {
        public static ILoopLevelCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }
    }
}
