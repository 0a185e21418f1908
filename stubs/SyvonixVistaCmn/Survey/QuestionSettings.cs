// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public class QuestionSettings : IQuestionSettings
    {
        public int Sort { get; set; }
        public int RawDataSort { get; set; }
        public bool AllowStatisticCalculation { get; set; }
        public int Aggregation { get; set; }
        public bool IsBreakAfter { get; set; }
    }
}
