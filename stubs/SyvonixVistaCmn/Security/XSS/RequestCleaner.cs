// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Security.XSS
{
    public static class RequestCleaner
    {
    }
}
