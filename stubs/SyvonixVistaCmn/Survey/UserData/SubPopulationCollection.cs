// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Plain list of sub-populations; the request keeps its temporary sub-populations in one.
    /// </summary>
    public class SubPopulationCollection : ISubPopulationCollection
    {
        private readonly List<ISubPopulation> _items = new List<ISubPopulation>();

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(ISubPopulation subPopulation)
        {
            _items.Add(subPopulation);
        }

        public string ToJSON(ISyvonixScriptAdapator adaptor)
        {
            return JSON.JsonEncode(_items.Select(s => ((SubPopulation)s).ToDictionary(adaptor)).ToList());
        }

        public IEnumerator<ISubPopulation> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
