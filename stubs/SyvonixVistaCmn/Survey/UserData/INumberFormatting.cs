// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface INumberFormatting
    {
        int Digits { get; set; }

        bool PercentageSign { get; set; }

        bool Parenthesis { get; set; }

        bool EnableZeroReplacement { get; set; }

        string ReplaceZeroBy { get; set; }

        bool EnableSmallReplacement { get; set; }

        double SmallThreshold { get; set; }

        string ReplaceSmallBy { get; set; }
    }
}
