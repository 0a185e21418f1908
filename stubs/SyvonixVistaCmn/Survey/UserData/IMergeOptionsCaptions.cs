// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsCaptions
    {
        bool ShowQuestionCaptionsInRow { get; set; }

        bool ShowQuestionCaptionsInColumn { get; set; }

        bool ShowQuestionCaptionsInEdge { get; set; }

        bool ShowResponseCaptionsInRow { get; set; }

        bool ShowCalculationCaptions { get; set; }

        bool QuestionCaptionsInTheirOwnRow { get; set; }

        bool EdgeCaptionsInTheirOwnColumn { get; set; }

        bool EmptyRowPerQuestion { get; set; }

        bool EmptyRowPerResponse { get; set; }

        bool EmptyColumnPerEdge { get; set; }

        bool SuperposeResponses { get; set; }
    }
}
