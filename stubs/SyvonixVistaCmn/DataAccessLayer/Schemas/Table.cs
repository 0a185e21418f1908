// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer.Schemas
{
    public class Table
    {
        public static class ReportActivity
        {
        }
    }
}
