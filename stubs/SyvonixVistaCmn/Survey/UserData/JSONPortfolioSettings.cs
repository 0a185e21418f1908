// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using SyvonixVistaCmn.Analysis.RawData;

namespace SyvonixVistaCmn.Survey.UserData
{
    public class JSONPortfolioSettings
    {
        public JSONPortfolioSettings(bool showDefinition, bool verbose, JSONQuestionSettings questionSettings, JSONXTabSettings xTabSettings, IRawDataSettings rawDataSettings)
        {
            ShowDefinition = showDefinition;
            Verbose = verbose;
            QuestionSettings = questionSettings;
            XTabSettings = xTabSettings;
            RawDataSettings = rawDataSettings;
        }

        public bool ShowDefinition { get; set; }
        public bool Verbose { get; set; }
        public JSONQuestionSettings QuestionSettings { get; set; }
        public JSONXTabSettings XTabSettings { get; set; }
        public IRawDataSettings RawDataSettings { get; set; }
        public bool OnlyWithToken { get; set; }
        public Hashtable TokenOptions { get; set; }
    }
}
