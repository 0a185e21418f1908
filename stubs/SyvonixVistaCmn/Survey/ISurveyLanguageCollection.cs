// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ISurveyLanguageCollection
    {
        ISurveyLanguage GetById(int id);

        ISurveyLanguage GetByAbbreviation(string abbreviation);

        string ToJSON();
    }
}
