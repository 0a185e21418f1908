// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public static class TabStyleFactory
    {
    }
}
