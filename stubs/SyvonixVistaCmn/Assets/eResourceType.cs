// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Assets
{
    public enum eResourceType
    {
        SilverlightXap
    }
}
