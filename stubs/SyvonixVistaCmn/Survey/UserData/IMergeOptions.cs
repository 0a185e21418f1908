// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptions
    {
        IMergeOptionsTotals Totals { get; }

        IMergeOptionsCaptions Captions { get; }

        IMergeOptionsSuppressions Suppressions { get; }

        IMergeOptionsSortings Sortings { get; }

        IMergeOptionsBreaks Breaks { get; }

        IMergeOptionsChart Chart { get; }

        IMergeOptionsAdvancedSorts AdvancedSorts { get; }

        IMergeOptionsHeaders Headers { get; }

        IMergeOptionsRawData RawData { get; }

        IMergeOptionsCleanup Cleanup { get; }
    }
}
