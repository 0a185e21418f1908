// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolio : IDbObjectSharing
    {
        string Name { get; set; }
        int ApplyTo { get; set; }
        int SurveyId { get; set; }
        bool IsDeleted { get; }
        IPortfolioItemCollection Items { get; }
        bool Save();
        bool Delete();
        string ToJSON(JSONPortfolioSettings settings = null);
        bool MovePortfolioItems(List<int> portfolioItemIds, MoveDirection direction, IPortfolioItem reference);
        IExportDataTableCollection ToDataTableCollection(IPortfolioExportOptions options);
    }
}
