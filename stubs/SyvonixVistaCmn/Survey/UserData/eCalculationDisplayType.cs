// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eCalculationDisplayType
    {
        NoDisplay = 0,
        Normal = 1,
        TableAndGraph = Normal,
        TableOnly = 2,
        ChartOnly = 3,
        GraphOnly = ChartOnly,
        Only = 4,
        SortTotalList = 5
    }
}
