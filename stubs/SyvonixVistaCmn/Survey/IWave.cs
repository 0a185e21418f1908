// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface IWave
    {
        int Id { get; }

        string Name { get; }

        bool IsSelected { get; set; }
    }
}
