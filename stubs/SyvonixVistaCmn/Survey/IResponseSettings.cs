// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface IResponseSettings
    {
        bool AllowSort { get; set; }
    }
}
