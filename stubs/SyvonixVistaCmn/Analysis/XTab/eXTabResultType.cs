// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.XTab
{
    public enum eXTabResultType
    {
        Table,
        Chart
    }
}
