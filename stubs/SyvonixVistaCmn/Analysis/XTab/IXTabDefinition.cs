// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTabDefinition
    {
        string Title { get; set; }

        string PortfolioItemName { get; }

        bool IsAjaxSpecific { get; set; }

        IItemProperties Properties { get; }

        IWaveCollection Waves { get; set; }

        IQuestionCollection QuestionsInRow { get; set; }

        IQuestionCollection QuestionsInColumn { get; set; }

        IQuestionCollection QuestionsInEdge { get; set; }

        IXTabSettings Settings { get; set; }

        ITabStyle TabStyle { get; set; }

        IChartTemplate ChartTemplate { get; set; }
    }
}
