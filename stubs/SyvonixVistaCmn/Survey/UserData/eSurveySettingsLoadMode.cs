// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eSurveySettingsLoadMode
    {
        None = 0,
        Full = 1
    }
}
