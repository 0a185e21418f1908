// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IRankingOptions
    {
        bool IsActivate { get; set; }

        eRankingOrientation Orientation { get; set; }

        int SignificantDigit { get; set; }

        bool IsAscending { get; set; }
    }
}
