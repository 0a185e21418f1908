// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsTotals : IMergeOptionsTotals
    {
        public MergeOptionsTotals()
        {
            Row = new MergeOptionsTotal();
            Column = new MergeOptionsTotal();
            Edge = new MergeOptionsTotal();
            Question = new MergeOptionsTotal { Visible = false };
        }

        public IMergeOptionsTotal Row { get; private set; }
        public IMergeOptionsTotal Column { get; private set; }
        public IMergeOptionsTotal Edge { get; private set; }
        public IMergeOptionsTotal Question { get; private set; }
    }
}
