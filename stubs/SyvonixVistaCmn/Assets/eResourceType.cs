// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Assets
{
    /// <summary>
    /// What a resource is, from its file name: a Silverlight package (.xap, served as text), an
    /// image, or any other file.
    /// </summary>
    public enum eResourceType
    {
        File = 0,
        Image = 1,
        SilverlightXap = 2
    }
}
