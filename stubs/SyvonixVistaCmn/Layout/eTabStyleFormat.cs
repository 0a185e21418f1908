// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public enum eTabStyleFormat
    {
        Less,
        Css
    }
}
