// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// The survey engine's control bound to a context while a request uses it.
    /// </summary>
    public interface ISyvonixVistaCtrl
    {
        void InitLanguage(int languageId);
    }
}
