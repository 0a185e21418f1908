// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// How the result is cut into pages: by default one page per edge response. CalculationAlignment:
    /// 0 one page per calculation, 1 vertical (the default), 2 horizontal.
    /// </summary>
    public class MergeOptionsBreaks : IMergeOptionsBreaks
    {
        public MergeOptionsBreaks()
        {
            CalculationAlignment = 1;
            OnePagePerResponseInEdge = true;
        }

        public bool OnePageForEveryThing { get; set; }
        public bool OnePagePerQuestionInRow { get; set; }
        public bool OnePagePerQuestionInColumn { get; set; }
        public bool OnePagePerQuestionInEdge { get; set; }
        public bool OnePagePerResponseInEdge { get; set; }
        public bool CopyTotalRowsInBreaks { get; set; }
        public bool CopyTotalColumnInBreaks { get; set; }
        public bool NestEdges { get; set; }
        public bool Transpose { get; set; }
        public bool GroupSuperposableQuestionInRows { get; set; }
        public int CalculationAlignment { get; set; }
    }
}
