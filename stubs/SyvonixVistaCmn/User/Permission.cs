// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// What a right allows on a kind of entity: nothing, reading, or reading and writing.
    /// </summary>
    public enum Permission
    {
        Avoid = 0,
        Read = 1,
        Write = 2
    }

    public static class eGlobalPermission
    {
        public const int None = (int)Permission.Avoid;
    }
}
