// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface IUniverse
    {
        int Id { get; }

        string Name { get; }
    }
}
