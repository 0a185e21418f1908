// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioLinkResource
    {
        string Key { get; set; }
        int ResourceId { get; set; }
        string Title { get; set; }
        string Action { get; set; }
    }
}
