// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.RawData
{
    public enum eInterviewsFormat
    {
        Text,
        Html
    }
}
