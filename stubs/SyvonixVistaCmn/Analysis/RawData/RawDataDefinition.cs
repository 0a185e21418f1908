// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey;

namespace SyvonixVistaCmn.Analysis.RawData
{
    /// <summary>
    /// What a raw data listing shows: the answers of the selected interviews to its questions.
    /// </summary>
    public class RawDataDefinition : AnalysisDefinition, IRawDataDefinition
    {
        public RawDataDefinition(IContext context) : base(context)
        {
            Questions = new QuestionCollection();
        }

        public IQuestionCollection Questions { get; set; }
    }
}
