// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ICalculationCollection : IEnumerable<ICalculation>
    {
        int Count { get; }

        ICalculation this[int index] { get; }

        void Add(ICalculation calculation);

        void Clear();

        string ToJSON(JSONCalculationSettings settings);
    }
}
