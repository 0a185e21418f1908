// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Export
{
    public static class ExportDataTableFactory
    {
        public static IExportDataTableCollection GetDataTableCollection(string name)
        {
            return new ExportDataTableCollection();
        }
    }
}
