// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer.Schemas
{
    public class Schemas
    {
        public class Table : SyvonixVistaCmn.DataAccessLayer.Schemas.Table
        {
        }
    }
}
