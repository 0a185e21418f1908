// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ISurveyLanguage
    {
        int Id { get; }

        bool Visible { get; }
    }
}
