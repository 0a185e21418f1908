// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Core
{
    public static class ContextFactory
    {
        public static IContext CreateNewContext()
        {
            return new Context(string.Empty);
        }

        public static IContext CreateNewContext(string clientApplicationName)
        {
            return new Context(clientApplicationName);
        }

        public static IContext CreateNewContext(string clientApplicationName, IUser user, ISurvey survey)
        {
            Context context = new Context(clientApplicationName);
            context.SetCurrentUser(user);
            context.SetCurrentSurvey(survey);
            return context;
        }
    }
}
