// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    public interface IJSONTransformable
    {
        string ToJSON();
    }
}
