// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>Options for the JSON output of questions; the constructor only stores its arguments.</summary>
    public class JSONQuestionSettings
    {
        private readonly ISyvonixScriptAdapator _scriptAdaptor;
        private readonly bool _verbose;
        private readonly bool _showStructure;
        private readonly bool _showHidden;

        public JSONQuestionSettings(ISyvonixScriptAdapator scriptAdaptor, bool verbose, bool showStructure = false, bool showHidden = false)
        {
            _scriptAdaptor = scriptAdaptor;
            _verbose = verbose;
            _showStructure = showStructure;
            _showHidden = showHidden;
        }

        public bool ShowProperties { get; set; }

        public bool ShowResponseCount { get; set; }
    }
}
