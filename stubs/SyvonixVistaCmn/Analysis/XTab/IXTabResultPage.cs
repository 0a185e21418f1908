// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTabResultPage
    {
        string Title { get; }

        eXTabResultType Type { get; }

        string ResultToHTML();

        string ResultToJSON();
    }
}
