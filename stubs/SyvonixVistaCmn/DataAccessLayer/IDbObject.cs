// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// One row of a table: its column values by name.
    /// </summary>
    public interface IDbObject
    {
        ITableSchemaEntity Schema { get; }
        int Id { get; }
        object this[string column] { get; set; }
        Exception LastException { get; }
        bool Save();
        bool Delete();
    }
}
