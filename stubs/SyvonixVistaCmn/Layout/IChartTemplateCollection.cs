// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public interface IChartTemplateCollection
    {
        string ToJSON(bool verbose);
    }
}
