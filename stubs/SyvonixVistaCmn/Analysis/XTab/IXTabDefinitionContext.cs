// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTabDefinitionContext
    {
        void AddSubPopulation(ISubPopulation subPopulation);
    }
}
