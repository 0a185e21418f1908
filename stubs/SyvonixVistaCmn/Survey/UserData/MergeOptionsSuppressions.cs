// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class MergeOptionsSuppressions : IMergeOptionsSuppressions
    {
        public MergeOptionsSuppressions()
        {
            Row = new MergeOptionsSuppression();
            Column = new MergeOptionsSuppression();
            Edge = new MergeOptionsSuppression();
        }

        public IMergeOptionsSuppression Row { get; private set; }
        public IMergeOptionsSuppression Column { get; private set; }
        public IMergeOptionsSuppression Edge { get; private set; }
        public bool Enabled3WaySuppression { get; set; }
    }
}
