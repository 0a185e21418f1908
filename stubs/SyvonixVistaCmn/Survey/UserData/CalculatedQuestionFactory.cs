// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class CalculatedQuestionFactory
    {
        public static ICalculatedQuestionCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static ICalculatedQuestion GetCalculatedQuestion(IContext context, int id = 0)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static IResponseOfCalculatedQuestion GetResponse(IContext context, string name, string script)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
