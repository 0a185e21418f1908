// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioItemCollection : IBasicList<IPortfolioItem>
    {
        string ToJSON(JSONPortfolioSettings settings = null);
    }
}
