// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public enum eQuestionType
    {
        Chapter = 0,
        ClosedSingle = 1,
        ClosedMultiple = 2,
        Numeric = 3,
        Open = 4
    }
}
