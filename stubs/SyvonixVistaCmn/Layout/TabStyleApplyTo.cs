// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public enum TabStyleApplyTo
    {
        TableThemeOrChart = 1
    }
}
