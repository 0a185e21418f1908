// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ILoopLevel
    {
        int Id { get; }

        string Caption { get; }
    }
}
