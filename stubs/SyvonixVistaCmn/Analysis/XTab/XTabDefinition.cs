// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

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

        public override Hashtable ToStored(IEnumerable<ISubPopulation> temporary)
        {
            Hashtable stored = base.ToStored(temporary);
            stored["rows"] = QuestionsInRow.ToXml();
            stored["columns"] = QuestionsInColumn.ToXml();
            stored["edges"] = QuestionsInEdge.ToXml();
            stored["chartTemplate"] = ChartTemplate == null ? null : ((DbEntity)ChartTemplate).ToSnapshot();
            return stored;
        }

        public override void Restore(Hashtable stored)
        {
            base.Restore(stored);
            QuestionsInRow = QuestionCollection.FromXml(Context, stored["rows"] as string);
            QuestionsInColumn = QuestionCollection.FromXml(Context, stored["columns"] as string);
            QuestionsInEdge = QuestionCollection.FromXml(Context, stored["edges"] as string);
            ChartTemplate = stored["chartTemplate"] == null ? null : new ChartTemplate(DbObjectComposite.FromSnapshot(Context, Table.ChartTemplates, stored["chartTemplate"]));
        }

        public override Hashtable ToHashtable(JSONPortfolioSettings settings)
        {
            Hashtable json = base.ToHashtable(settings);
            json["rows"] = QuestionList(QuestionsInRow, settings);
            json["columns"] = QuestionList(QuestionsInColumn, settings);
            json["edges"] = QuestionList(QuestionsInEdge, settings);
            json["chart"] = Reference(ChartTemplate as LayoutItem);
            return json;
        }
    }
}
