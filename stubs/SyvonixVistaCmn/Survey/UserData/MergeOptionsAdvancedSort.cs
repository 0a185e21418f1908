// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Sorts an axis by the values of a calculation (code, or script) on one response of a
    /// question; code 0 means no advanced sort.
    /// </summary>
    public class MergeOptionsAdvancedSort : IMergeOptionsAdvancedSort
    {
        public MergeOptionsAdvancedSort()
        {
            Script = string.Empty;
            BaseScript = string.Empty;
            QuestionKey = string.Empty;
            Properties = new ItemProperties();
        }

        public int CalculationCode { get; set; }
        public string Script { get; set; }
        public string BaseScript { get; set; }
        public string QuestionKey { get; set; }
        public int ResponseIndex { get; set; }
        public bool Ascending { get; set; }
        public IItemProperties Properties { get; private set; }
    }
}
