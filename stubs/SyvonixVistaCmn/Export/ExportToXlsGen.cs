// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Export
{
    public class ExportToXlsGen
    {
    }
}
