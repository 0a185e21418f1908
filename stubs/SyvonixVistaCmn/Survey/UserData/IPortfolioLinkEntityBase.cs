// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// What a portfolio link lets its visitors choose for one setting (sub-population, level,
    /// waves, row/column/edge profiles). DefaultId -9999 means no default.
    /// </summary>
    public interface IPortfolioLinkEntityBase
    {
        ePortfolioLinkEntityVisibility Visibility { get; set; }
        ePortfolioLinkEntitySelectionMode SelectionMode { get; set; }
        int DefaultId { get; set; }
        List<int> DefaultIds { get; }
        List<int> AllowedIds { get; }
        bool IsAllowed(int id);
    }
}
