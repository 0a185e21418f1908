// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Output options for the JSON of cross-tab settings and result pages.
    /// </summary>
    public class JSONXTabSettings
    {
        public JSONXTabSettings(string tableFormat, string chartFormat, bool verbose, JSONCalculationSettings calculationSettings)
        {
            TableFormat = tableFormat;
            ChartFormat = chartFormat;
            Verbose = verbose;
            CalculationSettings = calculationSettings;
        }

        public string TableFormat { get; set; }

        public string ChartFormat { get; set; }

        public bool Verbose { get; set; }

        public JSONCalculationSettings CalculationSettings { get; set; }
    }
}
