// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eSubCalculationIndex
    {
        ForSummary,
        ForRows,
        ForColumns
    }
}
