// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.RawData
{
    /// <summary>
    /// The page of a raw data listing to give (PageIndex from 0; PageSize 50 by default, 0 or
    /// less for all) and its format.
    /// </summary>
    public class RawDataSettings : IRawDataSettings
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; } = 50;
        public bool LazyLoading { get; set; }
        public eInterviewsFormat OutputFornat { get; set; }
    }
}
