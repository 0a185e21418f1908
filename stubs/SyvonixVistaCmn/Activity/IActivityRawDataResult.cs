// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Export;

namespace SyvonixVistaCmn.Activity
{
    public interface IActivityRawDataResult
    {
        string Title { get; }

        IExportDataTable ResultToDataTable();

        string ToJSON();
    }
}
