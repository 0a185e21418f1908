// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsAdvancedSorts
    {
        IMergeOptionsAdvancedSort Row { get; }

        IMergeOptionsAdvancedSort Column { get; }

        IMergeOptionsAdvancedSort Edge { get; }
    }
}
