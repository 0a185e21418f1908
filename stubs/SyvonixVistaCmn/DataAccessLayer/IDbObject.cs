// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// One row of a table (DbObjectComposite), as the factories take it.
    /// </summary>
    public interface IDbObject
    {
    }
}
