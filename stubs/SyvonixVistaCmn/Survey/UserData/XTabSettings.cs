// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public static class XTabSettings
    {
        public enum eApplyTo
        {
            Any
        }
    }
}
