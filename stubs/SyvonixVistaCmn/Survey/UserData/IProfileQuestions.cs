// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IProfileQuestions : IDbObjectSharing
    {
        int SurveyId { get; set; }
        int ApplyTo { get; set; }
        string Name { get; set; }
        string Definition { get; set; }
        bool IsDeleted { get; }

        bool Save();
        bool Delete();
        string ToJSON(JSONQuestionSettings settings);
        IQuestionCollection GetQuestions();
    }
}
