// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsChart : IMergeOptionsChart
    {
        public bool OnePagePerQuestionInRow { get; set; }
        public bool OnePagePerQuestionInColumn { get; set; }
        public bool Transpose { get; set; }
    }
}
