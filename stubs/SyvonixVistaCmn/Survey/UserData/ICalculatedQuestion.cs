// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ICalculatedQuestion : IDbObjectSharing
    {
        int SurveyId { get; set; }
        int ApplyTo { get; set; }
        string Name { get; set; }
        string LongCaption { get; set; }
        int LevelId { get; set; }
        eCalculatedQuestionType Type { get; set; }
        string Script { get; set; }
        IResponseOfCalculatedQuestionCollection Responses { get; }
        bool IsDeleted { get; }

        bool Save();
        bool Delete();
        string ToJSON(JSONQuestionSettings settings);
    }
}
