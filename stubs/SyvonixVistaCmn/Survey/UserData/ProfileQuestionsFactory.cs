// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class ProfileQuestionsFactory
    {
        public static IProfileQuestionsCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static IProfileQuestions GetProfile(IContext context, int id = 0)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
