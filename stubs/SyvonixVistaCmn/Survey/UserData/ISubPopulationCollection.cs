// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ISubPopulationCollection : IEnumerable<ISubPopulation>
    {
        int Count { get; }

        void Add(ISubPopulation subPopulation);
        string ToJSON(ISyvonixScriptAdapator adaptor);
    }
}
