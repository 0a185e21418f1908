// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsHeaders
    {
        string TopLeft { get; set; }

        string Footnote { get; set; }

        IMergeOptionsHeader Headers { get; set; }

        IMergeOptionsHeader Footers { get; set; }
    }
}
