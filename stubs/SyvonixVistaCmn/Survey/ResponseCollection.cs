// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    public class ResponseCollection : List<IResponse>, IResponseCollection
    {
        /// <summary>
        /// The responses of a question, in their order.
        /// </summary>
        public static ResponseCollection Load(IContext context, int questionId)
        {
            ResponseCollection responses = new ResponseCollection();
            foreach (DbObjectComposite row in DbObjectComposite.LoadWhere(context, Response.Table, "[QuestionId]=@question ORDER BY [Position], [Id]",
                new Dictionary<string, object> { { "@question", questionId } }))
            {
                responses.Add(new Response(row));
            }
            return responses;
        }

        /// <summary>
        /// The response of this entry code.
        /// </summary>
        public IResponse GetFromUniqueIdentifier(string identifier)
        {
            return Find(r => r.EntryCode == identifier);
        }

        public IResponseCollection Clone()
        {
            ResponseCollection copy = new ResponseCollection();
            copy.AddRange(ConvertAll(r => r.Clone()));
            return copy;
        }

        public List<IDictionary> ToList(JSONQuestionSettings settings)
        {
            return ConvertAll(r => ((Response)r).ToDictionary(settings));
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            return JSON.JsonEncode(ToList(settings));
        }
    }
}
