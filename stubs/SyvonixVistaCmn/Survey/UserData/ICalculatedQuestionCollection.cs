// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ICalculatedQuestionCollection
    {
        string ToJSON(JSONQuestionSettings settings);
    }
}
