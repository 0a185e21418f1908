// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The sort of each axis: 0 none, 1 descending, 2 ascending.
    /// </summary>
    public class MergeOptionsSortings : IMergeOptionsSortings
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public int Edge { get; set; }
    }
}
