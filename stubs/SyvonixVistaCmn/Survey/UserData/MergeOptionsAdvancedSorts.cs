// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsAdvancedSorts : IMergeOptionsAdvancedSorts
    {
        public MergeOptionsAdvancedSorts()
        {
            Row = new MergeOptionsAdvancedSort();
            Column = new MergeOptionsAdvancedSort();
            Edge = new MergeOptionsAdvancedSort();
        }

        public IMergeOptionsAdvancedSort Row { get; private set; }
        public IMergeOptionsAdvancedSort Column { get; private set; }
        public IMergeOptionsAdvancedSort Edge { get; private set; }
    }
}
