// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IXTabSettingsCollection
    {
        string ToJSON(JSONXTabSettings settings);
    }
}
