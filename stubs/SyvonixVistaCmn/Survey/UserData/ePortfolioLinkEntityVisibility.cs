// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// 0 is left for an entity the visitor cannot change.
    /// </summary>
    public enum ePortfolioLinkEntityVisibility
    {
        Param = 1,
        ParamProfile = 2
    }
}
