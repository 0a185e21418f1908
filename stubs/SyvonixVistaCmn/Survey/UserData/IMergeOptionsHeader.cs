// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsHeader
    {
        string Left { get; set; }

        string Center { get; set; }

        string Right { get; set; }
    }
}
