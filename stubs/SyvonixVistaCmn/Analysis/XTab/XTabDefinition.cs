// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// What a cross-tab computes: its row, column and edge questions, and a chart template when
    /// it is drawn as charts.
    /// </summary>
    public class XTabDefinition : AnalysisDefinition, IXTabDefinition
    {
        public XTabDefinition(IContext context) : base(context)
        {
            QuestionsInRow = new QuestionCollection();
            QuestionsInColumn = new QuestionCollection();
            QuestionsInEdge = new QuestionCollection();
        }

        public bool IsAjaxSpecific { get; set; }
        public IQuestionCollection QuestionsInRow { get; set; }
        public IQuestionCollection QuestionsInColumn { get; set; }
        public IQuestionCollection QuestionsInEdge { get; set; }
        public IChartTemplate ChartTemplate { get; set; }
    }
}
