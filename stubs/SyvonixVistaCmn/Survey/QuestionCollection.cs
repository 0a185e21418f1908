// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A list of questions. Its JSON leaves out hidden questions unless the settings show them.
    /// </summary>
    public class QuestionCollection : List<IQuestion>, IQuestionCollection
    {
        /// <summary>
        /// The questions of the context's survey that match the condition, in questionnaire order.
        /// </summary>
        public static QuestionCollection Load(IContext context, string where, Dictionary<string, object> parameters)
        {
            QuestionCollection questions = new QuestionCollection();
            if (context.Survey == null)
            {
                return questions;
            }
            parameters["@survey"] = context.Survey.Id;
            foreach (DbObjectComposite row in DbObjectComposite.LoadWhere(context, Question.Table, "[SurveyId]=@survey AND " + where + " ORDER BY [ParentId], [Position], [Id]", parameters))
            {
                questions.Add(new Question(row));
            }
            return questions;
        }

        /// <summary>
        /// The questions under a chapter (0: the top of the questionnaire).
        /// </summary>
        public static QuestionCollection Children(IContext context, int parentId)
        {
            return Load(context, "[ParentId]=@parent", new Dictionary<string, object> { { "@parent", parentId } });
        }

        public List<object> ToList(JSONQuestionSettings settings)
        {
            return this.Where(q => settings.ShowHidden || !(q is Question && ((Question)q).IsHidden))
                .Select(q => q is Question ? ((Question)q).ToDictionary(settings) : JSON.JsonDecode(q.ToJSON(settings))).ToList();
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            return JSON.JsonEncode(ToList(settings));
        }

        /// <summary>
        /// The questions as XML: each question's key and caption, and its responses as the request
        /// set them (entry code, caption, type, visibility, script, factor, groups with theirs).
        /// </summary>
        public string ToXml()
        {
            return new XElement("questions", this.Select(q => new XElement("question", new XAttribute("key", q.Key), new XAttribute("caption", q.Caption ?? string.Empty),
                q.IsClosed() ? q.Responses.Select(ToXml) : null))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The questions of the survey that ToXml wrote, with their captions and responses (those
        /// the survey no longer has are left out).
        /// </summary>
        public static QuestionCollection FromXml(IContext context, string xml)
        {
            QuestionCollection questions = new QuestionCollection();
            foreach (XElement element in string.IsNullOrEmpty(xml) ? new XElement[0] : XElement.Parse(xml).Elements("question"))
            {
                IQuestion question = QuestionFactory.GetQuestionByShortcutOrKey(context, (string)element.Attribute("key"));
                if (question == null)
                {
                    continue;
                }
                question.Caption = (string)element.Attribute("caption");
                if (element.Elements("response").Any())
                {
                    IResponseCollection responses = question.Responses.Clone();
                    question.Responses.Clear();
                    FromXml(element, responses, question.Responses);
                }
                questions.Add(question);
            }
            return questions;
        }

        private static XElement ToXml(IResponse response)
        {
            return new XElement("response", new XAttribute("entryCode", response.EntryCode ?? string.Empty), new XAttribute("caption", response.Caption ?? string.Empty),
                new XAttribute("type", (int)response.Type), new XAttribute("visible", response.IsSelected), new XAttribute("groupAll", response.IsGroupAllResponses),
                new XAttribute("isLeave", response.IsGroupAndLeave), response.Script == null ? null : new XAttribute("script", response.Script),
                response.Value == null ? null : new XAttribute("factor", response.Value), response.Responses.Select(ToXml));
        }

        private static void FromXml(XElement parent, IResponseCollection original, IResponseCollection responses)
        {
            foreach (XElement element in parent.Elements("response"))
            {
                eResponseType type = (eResponseType)(int)element.Attribute("type");
                IResponse response = type == eResponseType.Standard ? original.GetFromUniqueIdentifier((string)element.Attribute("entryCode")) : new Response { Type = type };
                if (response == null)
                {
                    continue;
                }
                response.EntryCode = (string)element.Attribute("entryCode");
                response.Caption = (string)element.Attribute("caption");
                response.IsSelected = (bool)element.Attribute("visible");
                response.IsGroupAllResponses = (bool)element.Attribute("groupAll");
                response.IsGroupAndLeave = (bool)element.Attribute("isLeave");
                response.Script = (string)element.Attribute("script");
                response.Value = (string)element.Attribute("factor");
                FromXml(element, original, response.Responses);
                responses.Add(response);
            }
        }
    }
}
