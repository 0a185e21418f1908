// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsChart
    {
        bool OnePagePerQuestionInRow { get; set; }

        bool OnePagePerQuestionInColumn { get; set; }

        bool Transpose { get; set; }
    }
}
