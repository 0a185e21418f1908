// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Layout
{
    public interface IFont
    {
        bool IsBold { get; set; }
        bool IsItalic { get; set; }
        bool IsUnderline { get; set; }
        string HexaForeColor { get; set; }
        string HexaBackColor { get; set; }
    }
}
