// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using SyvonixVistaCmn.Survey;

namespace SyvonixVistaCmn.Export
{
    public interface IPortfolioExportOptions
    {
        List<int> SubPopulationIds { get; }

        IQuestionCollection Rows { get; set; }

        IQuestionCollection Columns { get; set; }

        IQuestionCollection Edges { get; set; }

        IWaveCollection Waves { get; set; }
    }
}
