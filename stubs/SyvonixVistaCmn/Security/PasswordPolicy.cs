// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Security
{
    public static class PasswordPolicy
    {
    }
}
