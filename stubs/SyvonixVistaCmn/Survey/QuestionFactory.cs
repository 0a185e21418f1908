// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey
{
    public static class QuestionFactory
    {
        public static IQuestion GetQuestionByShortcutOrKey(IContext context, string shortcutOrKey)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static IQuestion GetQuestionByShortcut(IContext context, string shortcut)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static IQuestionCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static IQuestionCollection Search(IContext context, string text)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }

        public static IResponse GetResponse(IContext context)
        {
            throw new NotImplementedException("Surveys and their structure: surveys, settings, questions, responses, search, waves, universes, weightings, levels");
        }
    }
}
