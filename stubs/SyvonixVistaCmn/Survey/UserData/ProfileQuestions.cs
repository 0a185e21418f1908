// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Specialized;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A named list of questions (with their captions and responses as the request set them),
    /// over its row of the ProfileQuestions table; Definition is the list's XML.
    /// </summary>
    public class ProfileQuestions : DbEntity, IProfileQuestions
    {
        public ProfileQuestions(DbObjectComposite row) : base(row)
        {
        }

        public int ApplyTo { get { return Row.GetInt("ApplyTo"); } set { Row["ApplyTo"] = value; } }
        public string Definition { get { return Row.GetString("Definition"); } set { Row["Definition"] = value; } }

        public IQuestionCollection GetQuestions()
        {
            return QuestionCollection.FromXml(Context, Definition);
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            IDictionary json = new OrderedDictionary { { "id", Id }, { "name", Name }, { "questions", QuestionCollection.FromXml(Context, Definition).ToList(settings) } };
            return JSON.JsonEncode(json);
        }
    }
}
