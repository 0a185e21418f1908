// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Export
{
    public interface IExport
    {
        void AddSheet(IExportDataTable dataTable);

        void Close();
    }
}
