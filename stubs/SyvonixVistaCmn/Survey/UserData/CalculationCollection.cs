// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A list of calculations. Its JSON in the flat dimension leaves out those that need a
    /// column question (row % and total %).
    /// </summary>
    public class CalculationCollection : List<ICalculation>, ICalculationCollection
    {
        public CalculationCollection Clone()
        {
            CalculationCollection copy = new CalculationCollection();
            copy.AddRange(this.Select(c => (ICalculation)((Calculation)c).Clone()));
            return copy;
        }

        public string ToJSON(JSONCalculationSettings settings)
        {
            return JSON.JsonEncode(this.Cast<Calculation>()
                .Where(c => settings.Dimension != eJSONCalculationDimension.Flat || !CalculationFactory.NeedsColumns(c.Code))
                .Select(c => c.ToDictionary(settings)).ToList());
        }
    }
}
