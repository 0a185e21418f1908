// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ISurveyCollection
    {
        string ToJSON();
    }
}
