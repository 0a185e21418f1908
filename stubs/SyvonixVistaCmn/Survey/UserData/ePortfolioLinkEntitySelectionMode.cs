// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// 0 is left for an unset mode.
    /// </summary>
    public enum ePortfolioLinkEntitySelectionMode
    {
        Single = 1
    }
}
