// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioLink
    {
        int Id { get; }
        bool IsDeleted { get; }
        string LinkId { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        int SurveyId { get; set; }
        int PortfolioId { get; set; }
        int DefaultPortfolioItemId { get; set; }
        int LayoutId { get; set; }
        int ThemeId { get; set; }
        /// <summary>
        /// Expiry as an OLE Automation date; 0 means the link never expires.
        /// </summary>
        double ExpireAt { get; set; }
        IList<IPortfolioLinkResource> Resources { get; }
        IPortfolioLinkEntityBase SubPopulationEntity { get; }
        IPortfolioLinkEntityBase LevelEntity { get; }
        IPortfolioLinkEntityBase WavesEntity { get; }
        IPortfolioLinkEntityBase ProfileRowsEntity { get; }
        IPortfolioLinkEntityBase ProfileColumnsEntity { get; }
        IPortfolioLinkEntityBase ProfileEdgesEntity { get; }
        Exception LastException { get; }
        bool Save();
        bool Delete();
        string ToJSON();
    }
}
