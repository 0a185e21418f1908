// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioCollection
    {
        string ToJSON();
    }
}
