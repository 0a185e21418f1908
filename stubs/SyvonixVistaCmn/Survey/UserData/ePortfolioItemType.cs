// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Values are the numeric type codes a request may send.
    /// </summary>
    public enum ePortfolioItemType
    {
        SectionPage = 0,
        XTab = 1,
        RawData = 3
    }
}
