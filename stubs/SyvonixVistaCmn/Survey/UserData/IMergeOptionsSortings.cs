// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsSortings
    {
        int Row { get; set; }

        int Column { get; set; }

        int Edge { get; set; }
    }
}
