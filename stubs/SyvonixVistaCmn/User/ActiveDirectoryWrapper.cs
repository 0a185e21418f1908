// Stand-in for the missing SyvonixVistaCmn library.
using System.Security.Principal;

namespace SyvonixVistaCmn.User
{
    public static class ActiveDirectoryWrapper
    {
        /// <summary>
        /// The account name (without its domain) of the Windows user the web server
        /// authenticated, or "" when there is none.
        /// </summary>
        public static string GetCurrentSAMAccountName(IPrincipal principal)
        {
            if (principal == null || principal.Identity == null || !principal.Identity.IsAuthenticated)
            {
                return string.Empty;
            }
            string name = principal.Identity.Name ?? string.Empty;
            return name.Substring(name.IndexOf('\\') + 1);
        }
    }
}
