// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsAdvancedSort
    {
        int CalculationCode { get; set; }

        string Script { get; set; }

        string BaseScript { get; set; }

        string QuestionKey { get; set; }

        int ResponseIndex { get; set; }

        bool Ascending { get; set; }

        IItemProperties Properties { get; }
    }
}
