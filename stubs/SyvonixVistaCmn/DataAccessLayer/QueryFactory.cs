// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer
{
    public static class QueryFactory
    {
        public static Query GetQuery()
        {
            return new Query();
        }
    }
}
