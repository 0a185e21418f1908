// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface IWeighting
    {
        int Id { get; }

        int SurveyId { get; }

        bool IsDeleted { get; }
    }
}
