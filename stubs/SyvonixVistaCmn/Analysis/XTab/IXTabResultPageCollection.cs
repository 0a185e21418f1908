// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTabResultPageCollection
    {
        int Count { get; }

        IXTabResultPage this[int index] { get; }

        IXTabDefinition Definition { get; }

        IExportDataTableCollection ToDataTableCollection(ExportSettings settings);

        string ToJSON(JSONXTabSettings settings);
    }
}
