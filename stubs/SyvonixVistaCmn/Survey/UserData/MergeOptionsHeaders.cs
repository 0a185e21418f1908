// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsHeaders : IMergeOptionsHeaders
    {
        public MergeOptionsHeaders()
        {
            TopLeft = string.Empty;
            Footnote = string.Empty;
            Headers = new MergeOptionsHeader("Header", string.Empty, string.Empty, string.Empty);
            Footers = new MergeOptionsHeader("Footer", string.Empty, string.Empty, string.Empty);
        }

        public string TopLeft { get; set; }
        public string Footnote { get; set; }
        public IMergeOptionsHeader Headers { get; set; }
        public IMergeOptionsHeader Footers { get; set; }
    }
}
