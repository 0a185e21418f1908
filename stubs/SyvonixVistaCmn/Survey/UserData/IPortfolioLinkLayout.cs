// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioLinkLayout
    {
        int Id { get; }
        bool IsDeleted { get; }
        string PagePath { get; }
    }
}
