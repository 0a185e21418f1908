// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The calculations a cross-tab computes, by code. Count to TotalPercent are inner (one value
    /// per cell of rows by columns); TotalCount to Sum are total (one value per response of a
    /// flat table, computed on the total); Script is a custom calculation given by its script.
    /// </summary>
    public enum eCalculationCode
    {
        Count = 1,
        ColumnPercent = 2,
        RowPercent = 3,
        TotalPercent = 4,
        TotalCount = 5,
        TotalColumnPercent = 6,
        Mean = 7,
        StandardDeviation = 8,
        Minimum = 9,
        Maximum = 10,
        Sum = 11,
        Script = 20
    }
}
