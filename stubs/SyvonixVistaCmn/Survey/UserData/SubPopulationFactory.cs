// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class SubPopulationFactory
    {
        public static ISubPopulationCollection GetCollection()
        {
            return new SubPopulationCollection();
        }

        public static ISubPopulationCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static ISubPopulation GetSubPopulation(IContext context, int id = 0)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public static ISubPopulation GetAllInterviews(IContext context)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
