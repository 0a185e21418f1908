// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Assets
{
    public interface IResourceCollection
    {
        string ToJSON(bool verbose);
    }
}
