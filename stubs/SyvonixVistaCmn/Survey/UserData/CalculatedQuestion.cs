// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A question the user defines by scripts, over its row of the CalculatedQuestions table:
    /// its name (shortcut), caption and level, and either one script (Single) or one script per
    /// response (Multiple; the Responses column holds them as JSON).
    /// </summary>
    public class CalculatedQuestion : DbEntity, ICalculatedQuestion
    {
        public CalculatedQuestion(DbObjectComposite row) : base(row)
        {
            Responses = new ResponseOfCalculatedQuestionCollection();
            foreach (Hashtable response in (JSON.JsonDecode(Row.GetString("Responses")) as ArrayList ?? new ArrayList()))
            {
                Responses.Add(new ResponseOfCalculatedQuestion((string)response["caption"], (string)response["script"]));
            }
        }

        public int ApplyTo { get { return Row.GetInt("ApplyTo"); } set { Row["ApplyTo"] = value; } }
        public string LongCaption { get { return Row.GetString("LongCaption"); } set { Row["LongCaption"] = value; } }
        public int LevelId { get { return Row.GetInt("LevelId"); } set { Row["LevelId"] = value; } }
        public eCalculatedQuestionType Type { get { return (eCalculatedQuestionType)Row.GetInt("Type"); } set { Row["Type"] = (int)value; } }
        public string Script { get { return Row.GetString("Script"); } set { Row["Script"] = value; } }
        public IResponseOfCalculatedQuestionCollection Responses { get; private set; }

        /// <summary>
        /// A calculated question needs a name, and its script or responses.
        /// </summary>
        public override bool Save()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return Fail("error.expectedShortcut");
            }
            if (Type == eCalculatedQuestionType.Single ? string.IsNullOrWhiteSpace(Script) : Responses.Count == 0)
            {
                return Fail("error.expectedDefinitionOrScript");
            }
            Row["Responses"] = JSON.JsonEncode(Responses.Select(r => new OrderedDictionary { { "caption", r.Response.Caption }, { "script", r.Script } }).ToList());
            return base.Save();
        }

        /// <summary>
        /// Id, shortcut, caption, level and type; verbose, the script or the responses with
        /// theirs (beautified by the settings' adaptor).
        /// </summary>
        public string ToJSON(JSONQuestionSettings settings)
        {
            IDictionary json = new OrderedDictionary { { "id", Id }, { "shortcut", Name }, { "caption", LongCaption }, { "level", LevelId }, { "type", Type == eCalculatedQuestionType.Single ? "single" : "multiple" } };
            if (settings.Verbose && Type == eCalculatedQuestionType.Single)
            {
                json["script"] = Beautify(settings, Script);
            }
            else if (settings.Verbose)
            {
                json["responses"] = Responses.Select(r => new OrderedDictionary { { "entryCode", r.Response.EntryCode }, { "caption", r.Response.Caption }, { "script", Beautify(settings, r.Script) } }).ToList();
            }
            return JSON.JsonEncode(json);
        }

        private static string Beautify(JSONQuestionSettings settings, string script)
        {
            return settings.ScriptAdaptor == null ? script : settings.ScriptAdaptor.Beautify(script);
        }
    }
}
