// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface IQuestionSettings
    {
        int Sort { get; set; }

        int RawDataSort { get; set; }

        bool AllowStatisticCalculation { get; set; }

        int Aggregation { get; set; }

        bool IsBreakAfter { get; set; }
    }
}
