using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace BrivaRix.Tests
{
    /// <summary>Signs in as the seed administrator and reads the handler's JSON answers.</summary>
    public class Api : Site
    {
        public const string AdminLogin = "admin";
        public const string AdminPassword = "Admin#2026";

        public string Token = "";
        public string ExplicitToken = "";

        public Api(string referrer = "") : base(false, referrer) { }

        /// <summary>The first (only) object of an answer such as [{"success":1,...}].</summary>
        public static Dictionary<string, object> Answer(Reply reply)
        {
            var list = (object[])new JavaScriptSerializer().DeserializeObject(reply.Body);
            return (Dictionary<string, object>)list[0];
        }

        public static object Parse(string json) => new JavaScriptSerializer().DeserializeObject(json);

        /// <summary>The password encrypted the way the client does it, with getEncAl's script.</summary>
        public string Encrypt(string password, string key = "K1")
        {
            var script = Get(("action", "getEncAl"), ("key", key)).Body;
            return EncryptPassword(script, password, "syvonixVistaEncryptPassword(password)");
        }

        public Dictionary<string, object> Login(string login = AdminLogin, string password = AdminPassword)
        {
            var answer = Answer(Post(("action", "login"), ("login", login), ("password", Encrypt(password))));
            if (answer.ContainsKey("explicitToken"))
            {
                Token = (string)answer["token"];
                ExplicitToken = (string)answer["explicitToken"];
            }
            return answer;
        }

        /// <summary>Calls an action with the session's tokens and answers its JSON.</summary>
        public Dictionary<string, object> Call(string action, params (string Name, string Value)[] fields)
        {
            var all = new List<(string, string)> { ("action", action), ("token", Token), ("explicitToken", ExplicitToken) };
            all.AddRange(fields);
            return Answer(Post(all.ToArray()));
        }
    }
}
