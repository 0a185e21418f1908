// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// Plain: a data source without waves. The code asks whether a survey has waves under four
    /// names (SurfFile for getWaves, ODATA for the cross-tab's waves, MultipleSurveys for a
    /// portfolio link's, Survey for an export's): they are one kind, a data source with waves.
    /// </summary>
    public enum eDataSourceType
    {
        Plain = 0,
        SurfFile = 2,
        Survey = SurfFile,
        MultipleSurveys = SurfFile,
        ODATA = SurfFile
    }
}
