// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Survey;

namespace SyvonixVistaCmn.Export
{
    /// <summary>
    /// What a portfolio's export adds to its items' definitions: sub-populations, and (when set)
    /// the waves and the row, column and edge questions that replace theirs.
    /// </summary>
    public class PortfolioExportOptions : IPortfolioExportOptions
    {
        public PortfolioExportOptions()
        {
            SubPopulationIds = new List<int>();
        }

        public List<int> SubPopulationIds { get; private set; }
        public IQuestionCollection Rows { get; set; }
        public IQuestionCollection Columns { get; set; }
        public IQuestionCollection Edges { get; set; }
        public IWaveCollection Waves { get; set; }
    }
}
