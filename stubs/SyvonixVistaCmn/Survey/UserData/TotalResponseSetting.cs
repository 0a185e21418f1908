// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The total response that a user's survey settings add on one axis of the cross-tabs.
    /// </summary>
    public class TotalResponseSetting : ITotalResponse
    {
        public TotalResponseSetting(IDictionary json)
        {
            if (json != null)
            {
                Enable = true.Equals(json["enable"]);
                Position = Convert.ToInt32(json["position"] ?? 0);
                Response = json["response"] is IDictionary ? SyvonixVistaCmn.Survey.Response.FromDictionary((IDictionary)json["response"]) : null;
            }
        }

        public bool Enable { get; set; }
        public int Position { get; set; }
        public IResponse Response { get; set; }

        public IDictionary ToDictionary()
        {
            return new OrderedDictionary
            {
                { "enable", Enable },
                { "position", Position },
                { "response", Response == null ? null : ((Response)Response).ToDictionary(new JSONQuestionSettings(null, false)) }
            };
        }
    }
}
