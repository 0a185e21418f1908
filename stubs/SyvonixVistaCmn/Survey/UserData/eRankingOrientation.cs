// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eRankingOrientation
    {
        Vertical = 0,
        Horizontal = 1
    }
}
