// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// How a cross-tab's questions are merged into pages and tables: totals, captions,
    /// suppression, sorting, page breaks, chart, headers, raw data and clean-up options.
    /// </summary>
    public class MergeOptions : IMergeOptions
    {
        public MergeOptions()
        {
            Totals = new MergeOptionsTotals();
            Captions = new MergeOptionsCaptions();
            Suppressions = new MergeOptionsSuppressions();
            Sortings = new MergeOptionsSortings();
            Breaks = new MergeOptionsBreaks();
            Chart = new MergeOptionsChart();
            AdvancedSorts = new MergeOptionsAdvancedSorts();
            Headers = new MergeOptionsHeaders();
            RawData = new MergeOptionsRawData();
            Cleanup = new MergeOptionsCleanup();
        }

        public IMergeOptionsTotals Totals { get; private set; }
        public IMergeOptionsCaptions Captions { get; private set; }
        public IMergeOptionsSuppressions Suppressions { get; private set; }
        public IMergeOptionsSortings Sortings { get; private set; }
        public IMergeOptionsBreaks Breaks { get; private set; }
        public IMergeOptionsChart Chart { get; private set; }
        public IMergeOptionsAdvancedSorts AdvancedSorts { get; private set; }
        public IMergeOptionsHeaders Headers { get; private set; }
        public IMergeOptionsRawData RawData { get; private set; }
        public IMergeOptionsCleanup Cleanup { get; private set; }
    }
}
