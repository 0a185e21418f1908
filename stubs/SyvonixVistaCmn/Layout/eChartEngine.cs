// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public enum eChartEngine
    {
        ChartJS
    }
}
