// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.Analysis.XTab;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioItem
    {
        int Id { get; }
        string Name { get; set; }
        ePortfolioItemType Type { get; set; }
        int PortfolioId { get; set; }
        int SurveyId { get; set; }
        int CreatedBy { get; }
        bool IsDeleted { get; }
        IXTabDefinition Definition { get; set; }
        IRawDataDefinition RawDataDefinition { get; set; }
        string SectionPageContent { get; set; }
        IDictionary<string, ePortfolioItemLoadingType> LoadingOptions { get; }
        Exception LastException { get; }
        bool Save(IXTabDefinitionContext context);
        bool Delete();
        string ToJSON(JSONPortfolioSettings settings);
    }
}
