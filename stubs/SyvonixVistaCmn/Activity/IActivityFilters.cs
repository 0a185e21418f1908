// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Activity
{
    public interface IActivityFilters
    {
        string ToJSON();
    }
}
