// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// The survey engine's control of a context's survey, in the survey language set.
    /// </summary>
    public class SyvonixVistaCtrl : ISyvonixVistaCtrl
    {
        public int LanguageId { get; private set; }

        public void InitLanguage(int languageId)
        {
            LanguageId = languageId;
        }
    }
}
