// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.RawData
{
    public interface IRawDataSettings
    {
        int PageIndex { get; set; }

        int PageSize { get; set; }

        bool LazyLoading { get; set; }

        eInterviewsFormat OutputFornat { get; set; }
    }
}
