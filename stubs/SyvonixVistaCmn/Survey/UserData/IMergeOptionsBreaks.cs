// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsBreaks
    {
        bool OnePageForEveryThing { get; set; }

        bool OnePagePerQuestionInRow { get; set; }

        bool OnePagePerQuestionInColumn { get; set; }

        bool OnePagePerQuestionInEdge { get; set; }

        bool OnePagePerResponseInEdge { get; set; }

        bool CopyTotalRowsInBreaks { get; set; }

        bool CopyTotalColumnInBreaks { get; set; }

        bool NestEdges { get; set; }

        bool Transpose { get; set; }

        bool GroupSuperposableQuestionInRows { get; set; }

        int CalculationAlignment { get; set; }
    }
}
