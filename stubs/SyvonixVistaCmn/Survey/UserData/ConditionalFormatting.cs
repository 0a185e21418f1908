// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A formatting applied to the values that meet a condition (compared with ValueA and
    /// ValueB), in the cells, total rows or total columns.
    /// </summary>
    public class ConditionalFormatting : IConditionalFormatting
    {
        public ConditionalFormatting()
        {
            Formatting = new Font();
        }

        public eConditionalFormattingType ConditionType { get; set; }
        public eConditionalFormattingExtentTo ExtentTo { get; set; }
        public double ValueA { get; set; }
        public double ValueB { get; set; }
        public bool IsTotalRow { get; set; }
        public bool IsTotalColumn { get; set; }
        public bool IsCrossTab { get; set; }
        public IFont Formatting { get; private set; }
    }
}
