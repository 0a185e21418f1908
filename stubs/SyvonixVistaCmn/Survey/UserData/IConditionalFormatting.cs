// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IConditionalFormatting
    {
        eConditionalFormattingType ConditionType { get; set; }

        eConditionalFormattingExtentTo ExtentTo { get; set; }

        double ValueA { get; set; }

        double ValueB { get; set; }

        bool IsTotalRow { get; set; }

        bool IsTotalColumn { get; set; }

        bool IsCrossTab { get; set; }

        IFont Formatting { get; }
    }
}
