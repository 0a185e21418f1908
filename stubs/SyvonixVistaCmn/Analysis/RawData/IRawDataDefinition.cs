// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.RawData
{
    public interface IRawDataDefinition
    {
        string Title { get; set; }

        string PortfolioItemName { get; }

        IItemProperties Properties { get; }

        IWaveCollection Waves { get; set; }

        IQuestionCollection Questions { get; set; }

        IXTabSettings Settings { get; set; }

        ITabStyle TabStyle { get; set; }
    }
}
