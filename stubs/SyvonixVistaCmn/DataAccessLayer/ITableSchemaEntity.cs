// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// A table and the names of its common columns.
    /// </summary>
    public interface ITableSchemaEntity
    {
        string TableName { get; }
        string Id { get; }
        string Name { get; }
        string IsDeleted { get; }
        string InternalEntityName { get; }
    }
}
