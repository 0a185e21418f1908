// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Which captions a table shows; question, response and calculation captions by default.
    /// </summary>
    public class MergeOptionsCaptions : IMergeOptionsCaptions
    {
        public MergeOptionsCaptions()
        {
            ShowQuestionCaptionsInRow = true;
            ShowQuestionCaptionsInColumn = true;
            ShowQuestionCaptionsInEdge = true;
            ShowResponseCaptionsInRow = true;
            ShowCalculationCaptions = true;
        }

        public bool ShowQuestionCaptionsInRow { get; set; }
        public bool ShowQuestionCaptionsInColumn { get; set; }
        public bool ShowQuestionCaptionsInEdge { get; set; }
        public bool ShowResponseCaptionsInRow { get; set; }
        public bool ShowCalculationCaptions { get; set; }
        public bool QuestionCaptionsInTheirOwnRow { get; set; }
        public bool EdgeCaptionsInTheirOwnColumn { get; set; }
        public bool EmptyRowPerQuestion { get; set; }
        public bool EmptyRowPerResponse { get; set; }
        public bool EmptyColumnPerEdge { get; set; }
        public bool SuperposeResponses { get; set; }
    }
}
