// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// Options for the JSON output of questions: Verbose adds the loop level and the responses of
    /// closed questions, ShowStructure the children of chapters, ShowHidden the hidden questions,
    /// ShowProperties the properties, formatting and settings, ShowResponseCount the number of
    /// interviews per response.
    /// </summary>
    public class JSONQuestionSettings
    {
        public JSONQuestionSettings(ISyvonixScriptAdapator scriptAdaptor, bool verbose, bool showStructure = false, bool showHidden = false)
        {
            ScriptAdaptor = scriptAdaptor;
            Verbose = verbose;
            ShowStructure = showStructure;
            ShowHidden = showHidden;
        }

        public ISyvonixScriptAdapator ScriptAdaptor { get; private set; }
        public bool Verbose { get; private set; }
        public bool ShowStructure { get; private set; }
        public bool ShowHidden { get; private set; }
        public bool ShowProperties { get; set; }
        public bool ShowResponseCount { get; set; }
    }
}
