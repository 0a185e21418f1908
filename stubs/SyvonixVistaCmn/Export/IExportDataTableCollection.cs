// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Export
{
    public interface IExportDataTableCollection : IBasicList<IExportDataTable>
    {
        void Add(IExportDataTable dataTable);
    }
}
