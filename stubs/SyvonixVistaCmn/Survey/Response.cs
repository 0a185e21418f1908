// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Specialized;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A response of a closed question (a row of the Responses table), or a group or calculated
    /// response made for a request. Count is the number of interviews that gave it, once the
    /// question's distribution is computed.
    /// </summary>
    public class Response : IResponse
    {
        public static readonly ITableSchemaEntity Table = new TableSchemaEntity("Responses", "response");

        public Response()
        {
            IsSelected = true;
            Properties = new ItemProperties();
            Formatting = new Font();
            Settings = new ResponseSettings();
            Responses = new ResponseCollection();
        }

        public Response(DbObjectComposite row) : this()
        {
            Id = row.Id;
            Type = (eResponseType)row.GetInt("Type");
            EntryCode = row.GetString("EntryCode");
            Caption = row.GetString("Caption");
        }

        public int Id { get; private set; }
        public int Count { get; set; }
        public eResponseType Type { get; set; }
        public string EntryCode { get; set; }
        public string Caption { get; set; }
        public string Value { get; set; }
        public string Script { get; set; }
        public bool IsSelected { get; set; }
        public bool IsGroupAllResponses { get; set; }
        public bool IsGroupAndLeave { get; set; }
        public IItemProperties Properties { get; private set; }
        public IFont Formatting { get; private set; }
        public IResponseSettings Settings { get; private set; }
        public IResponseCollection Responses { get; private set; }

        public IResponse Clone()
        {
            Response copy = (Response)MemberwiseClone();
            copy.Properties = ((ItemProperties)Properties).Clone();
            copy.Formatting = ((Font)Formatting).Clone();
            copy.Settings = new ResponseSettings { AllowSort = Settings.AllowSort };
            copy.Responses = Responses.Clone();
            return copy;
        }

        public string ToJSON()
        {
            return JSON.JsonEncode(ToDictionary(new JSONQuestionSettings(null, false)));
        }

        public IDictionary ToDictionary(JSONQuestionSettings settings)
        {
            IDictionary json = new OrderedDictionary { { "entryCode", EntryCode }, { "caption", Caption } };
            if (Type != eResponseType.Standard)
            {
                json["type"] = Type == eResponseType.Group ? "group" : "calculated";
            }
            if (IsGroupAllResponses)
            {
                json["groupAll"] = true;
            }
            if (IsGroupAndLeave)
            {
                json["isLeave"] = true;
            }
            if (!string.IsNullOrEmpty(Script))
            {
                json["script"] = Script;
            }
            if (!string.IsNullOrEmpty(Value))
            {
                json["factor"] = Value;
            }
            if (!IsSelected)
            {
                json["visible"] = false;
            }
            if (((ResponseCollection)Responses).Count > 0)
            {
                json["responses"] = ((ResponseCollection)Responses).ToList(settings);
            }
            if (settings.ShowResponseCount)
            {
                json["count"] = Count;
            }
            if (settings.ShowProperties)
            {
                json["sort"] = Settings.AllowSort;
                ((ItemProperties)Properties).AddTo(json);
                ((Font)Formatting).AddTo(json);
            }
            return json;
        }

        /// <summary>
        /// A response from the object ToDictionary gives (its sub-responses are not read back).
        /// </summary>
        public static Response FromDictionary(IDictionary json)
        {
            string type = Convert.ToString(json["type"]);
            return new Response
            {
                Type = type == "group" ? eResponseType.Group : type == "calculated" ? eResponseType.Calculated : eResponseType.Standard,
                EntryCode = Convert.ToString(json["entryCode"]),
                Caption = Convert.ToString(json["caption"]),
                Script = json["script"] as string,
                Value = json["factor"] as string,
                IsSelected = !false.Equals(json["visible"]),
                IsGroupAllResponses = true.Equals(json["groupAll"]),
                IsGroupAndLeave = true.Equals(json["isLeave"])
            };
        }
    }
}
