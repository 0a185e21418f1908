// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Output options for the JSON of calculations.
    /// </summary>
    public class JSONCalculationSettings
    {
        public JSONCalculationSettings(eJSONCalculationDimension dimension, bool verbose, ISyvonixScriptAdapator adaptor = null)
        {
            Dimension = dimension;
            Verbose = verbose;
            Adaptor = adaptor;
        }

        public eJSONCalculationDimension Dimension { get; set; }

        public bool Verbose { get; set; }

        public ISyvonixScriptAdapator Adaptor { get; set; }
    }
}
