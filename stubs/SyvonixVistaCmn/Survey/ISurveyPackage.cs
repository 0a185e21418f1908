// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ISurveyPackage
    {
        bool IsQuestionHidden(string questionKey);
    }
}
