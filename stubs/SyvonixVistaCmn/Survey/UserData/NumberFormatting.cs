// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// How a calculation's values are written: digits after the point (-1: as computed), a
    /// percent sign, parentheses, and texts that replace zero or small values.
    /// </summary>
    public class NumberFormatting : INumberFormatting
    {
        public NumberFormatting()
        {
            Digits = -1;
            ReplaceZeroBy = string.Empty;
            ReplaceSmallBy = string.Empty;
        }

        public int Digits { get; set; }
        public bool PercentageSign { get; set; }
        public bool Parenthesis { get; set; }
        public bool EnableZeroReplacement { get; set; }
        public string ReplaceZeroBy { get; set; }
        public bool EnableSmallReplacement { get; set; }
        public double SmallThreshold { get; set; }
        public string ReplaceSmallBy { get; set; }
    }
}
