// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Activity
{
    public static class ActivityFactory
    {
    }
}
