// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsTotals
    {
        IMergeOptionsTotal Row { get; }

        IMergeOptionsTotal Column { get; }

        IMergeOptionsTotal Edge { get; }

        IMergeOptionsTotal Question { get; }
    }
}
