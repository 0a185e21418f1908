// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.RawData
{
    public interface IRawDataResult
    {
        string Title { get; }

        IExportDataTable ResultToDataTable(ExportSettings settings);

        string ToJSON();
    }
}
