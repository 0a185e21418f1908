// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public interface ITabStyleCollection
    {
        string ToJSON(bool verbose);
    }
}
