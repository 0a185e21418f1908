// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class RankingOptions : IRankingOptions
    {
        public bool IsActivate { get; set; }
        public eRankingOrientation Orientation { get; set; }
        public int SignificantDigit { get; set; }
        public bool IsAscending { get; set; }
    }
}
