// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// How a cross-tab is laid out and paged, with its defaults: totals shown first, captions
    /// shown, no suppression or sorting, one page per edge response, calculations one under the
    /// other.
    /// </summary>
    public class MergeOptions : IMergeOptions
    {
        public MergeOptions()
        {
            Totals = new TotalOptions();
            Captions = new CaptionOptions();
            Suppressions = new SuppressionOptions();
            Sortings = new SortOptions();
            Breaks = new BreakOptions();
            Chart = new ChartOptions();
            AdvancedSorts = new AdvancedSortOptions();
            Headers = new HeaderOptions();
            RawData = new RawDataOptions();
            Cleanup = new CleanupOptions();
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

        public class Total : IMergeOptionsTotal
        {
            public string Caption { get; set; }
            public bool Visible { get; set; }
            public bool ShowAtBeginning { get; set; }
        }

        public class TotalOptions : IMergeOptionsTotals
        {
            public IMergeOptionsTotal Row { get; } = new Total { Caption = "Total", Visible = true, ShowAtBeginning = true };
            public IMergeOptionsTotal Column { get; } = new Total { Caption = "Total", Visible = true, ShowAtBeginning = true };
            public IMergeOptionsTotal Edge { get; } = new Total { Caption = "Total" };
            public IMergeOptionsTotal Question { get; } = new Total { Caption = "Total" };
        }

        public class CaptionOptions : IMergeOptionsCaptions
        {
            public bool ShowQuestionCaptionsInRow { get; set; } = true;
            public bool ShowQuestionCaptionsInColumn { get; set; } = true;
            public bool ShowQuestionCaptionsInEdge { get; set; } = true;
            public bool ShowResponseCaptionsInRow { get; set; } = true;
            public bool ShowCalculationCaptions { get; set; } = true;
            public bool QuestionCaptionsInTheirOwnRow { get; set; }
            public bool EdgeCaptionsInTheirOwnColumn { get; set; }
            public bool EmptyRowPerQuestion { get; set; }
            public bool EmptyRowPerResponse { get; set; }
            public bool EmptyColumnPerEdge { get; set; }
            public bool SuperposeResponses { get; set; }
        }

        public class Suppression : IMergeOptionsSuppression
        {
            public bool Activate { get; set; }
            public double ThresholdValue { get; set; }
        }

        public class SuppressionOptions : IMergeOptionsSuppressions
        {
            public IMergeOptionsSuppression Row { get; } = new Suppression();
            public IMergeOptionsSuppression Column { get; } = new Suppression();
            public IMergeOptionsSuppression Edge { get; } = new Suppression();
            public bool Enabled3WaySuppression { get; set; }
        }

        /// <summary>
        /// 0 no sorting, 1 descending, 2 ascending.
        /// </summary>
        public class SortOptions : IMergeOptionsSortings
        {
            public int Row { get; set; }
            public int Column { get; set; }
            public int Edge { get; set; }
        }

        public class BreakOptions : IMergeOptionsBreaks
        {
            public bool OnePageForEveryThing { get; set; }
            public bool OnePagePerQuestionInRow { get; set; }
            public bool OnePagePerQuestionInColumn { get; set; }
            public bool OnePagePerQuestionInEdge { get; set; }
            public bool OnePagePerResponseInEdge { get; set; } = true;
            public bool CopyTotalRowsInBreaks { get; set; }
            public bool CopyTotalColumnInBreaks { get; set; }
            public bool NestEdges { get; set; }
            public bool Transpose { get; set; }
            public bool GroupSuperposableQuestionInRows { get; set; }
            public int CalculationAlignment { get; set; } = 1;
        }

        public class ChartOptions : IMergeOptionsChart
        {
            public bool OnePagePerQuestionInRow { get; set; }
            public bool OnePagePerQuestionInColumn { get; set; }
            public bool Transpose { get; set; }
        }

        public class AdvancedSort : IMergeOptionsAdvancedSort
        {
            public int CalculationCode { get; set; }
            public string Script { get; set; }
            public string BaseScript { get; set; }
            public string QuestionKey { get; set; }
            public int ResponseIndex { get; set; }
            public bool Ascending { get; set; }
            public IItemProperties Properties { get; } = new ItemProperties();
        }

        public class AdvancedSortOptions : IMergeOptionsAdvancedSorts
        {
            public IMergeOptionsAdvancedSort Row { get; } = new AdvancedSort();
            public IMergeOptionsAdvancedSort Column { get; } = new AdvancedSort();
            public IMergeOptionsAdvancedSort Edge { get; } = new AdvancedSort();
        }

        public class Header : IMergeOptionsHeader
        {
            public string Left { get; set; } = string.Empty;
            public string Center { get; set; } = string.Empty;
            public string Right { get; set; } = string.Empty;
        }

        public class HeaderOptions : IMergeOptionsHeaders
        {
            public string TopLeft { get; set; } = string.Empty;
            public string Footnote { get; set; } = string.Empty;
            public IMergeOptionsHeader Headers { get; set; } = new Header();
            public IMergeOptionsHeader Footers { get; set; } = new Header();
        }

        public class RawDataOptions : IMergeOptionsRawData
        {
            public string ResponsesSeparator { get; set; } = ", ";
            public eRawDataDisplayValue DisplayValue { get; set; }
            public string ReplaceNumericDKBy { get; set; } = string.Empty;
            public string ReplaceNumericNABy { get; set; } = string.Empty;
            public string ReplaceDateTimeDKBy { get; set; } = string.Empty;
            public string ReplaceDateTimeNABy { get; set; } = string.Empty;
            public string DateTimeFormat { get; set; } = string.Empty;
        }

        public class CleanupOptions : IMergeOptionsCleanup
        {
            public string CleanupScript { get; set; } = string.Empty;
        }
    }
}
