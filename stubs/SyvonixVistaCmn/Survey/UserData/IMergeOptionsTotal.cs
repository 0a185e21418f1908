// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsTotal
    {
        string Caption { get; set; }

        bool Visible { get; set; }

        bool ShowAtBeginning { get; set; }
    }
}
