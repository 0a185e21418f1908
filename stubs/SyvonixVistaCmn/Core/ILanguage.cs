// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    public interface ILanguage
    {
        int Id { get; }
    }
}
