// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// What a definition being stored refers to beyond itself: the temporary sub-populations made
    /// while it was read from the request.
    /// </summary>
    public class XTabDefinitionContext : IXTabDefinitionContext
    {
        public XTabDefinitionContext()
        {
            SubPopulations = new List<ISubPopulation>();
        }

        public List<ISubPopulation> SubPopulations { get; private set; }

        public void AddSubPopulation(ISubPopulation subPopulation)
        {
            SubPopulations.Add(subPopulation);
        }
    }
}
