// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public enum eDataSourceType
    {
        Survey = 0,
        MultipleSurveys = 1,
        SurfFile = 2,
        ODATA = 3
    }
}
