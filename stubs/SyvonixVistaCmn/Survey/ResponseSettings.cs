// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public class ResponseSettings : IResponseSettings
    {
        public bool AllowSort { get; set; }
    }
}
