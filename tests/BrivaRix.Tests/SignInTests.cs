/*
 * Runs sign-in, token and handler tests end to end against a running site. Each test builds a
 * fresh Api and usually logs in first. It then sends actions through Call or through raw Get and
 * Post, reads replies with Api.Answer, and parses data strings with Api.Parse. The iframe test
 * cuts JavaScript out of the returned HTML and runs it under node through Site.EncryptPassword,
 * with a stub window, to see which parent function the script reaches.
 */
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace BrivaRix.Tests
{
    public class SignInTests
    {
        [Fact]
        public void LoginWithEncryptedPasswordOpensAFullSession()
        {
            var api = new Api();
            var answer = api.Login();
            Assert.Equal(1, answer["success"]);
            // A successful login must fill both tokens; the later tests depend on having both of
            // them.
            Assert.NotEqual("", api.Token);
            Assert.NotEqual("", api.ExplicitToken);

            // The user record comes back as a JSON string inside the answer's data, so it is
            // parsed a second time.
            var user = (Dictionary<string, object>)Api.Parse((string)api.Call("getUserInfo")["data"]);
            Assert.Equal("admin", user["login"]);
            Assert.Equal("admin@brivarix.local", user["email"]);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var answer = new Api().Login(password: "not the password");
            Assert.Equal(0, answer["success"]);
            Assert.Equal("error.incorrectLoginOrPwd", answer["data"]);
            // A refused login hands out no explicit token, so a failed login cannot give even a
            // read-only session.
            Assert.False(answer.ContainsKey("explicitToken"));
        }

        [Fact]
        public void PasswordNotEncryptedByTheScriptIsRefused()
        {
            var api = new Api();
            // Posting the plain seed password straight to login skips the script's encryption, and
            // the site treats it like a wrong password.
            var answer = Api.Answer(api.Post(("action", "login"), ("login", "admin"), ("password", Api.AdminPassword)));
            Assert.Equal("error.incorrectLoginOrPwd", answer["data"]);
        }

        [Fact]
        public void RequestWithoutTokenRequiresLogin()
        {
            // With no token the answer still reports success 1; the token field "requireLogin"
            // tells the client to log in, rather than an error being raised.
            var answer = Api.Answer(new Api().Get(("action", "getUserInfo")));
            Assert.Equal(1, answer["success"]);
            Assert.Equal("requireLogin", answer["token"]);
        }

        [Fact]
        public void ForgedTokenIsInvalid()
        {
            var answer = Api.Answer(new Api().Get(("action", "getUserInfo"), ("token", "forged")));
            Assert.Equal("error.invalidAuthenticityToken", answer["data"]);
            // A forged token is answered at severity 1, which is lower than the severity 10 given
            // to request-validation and referrer refusals below.
            Assert.Equal(1, answer["severity"]);
        }

        [Fact]
        public void TokenWithoutExplicitTokenIsReadOnly()
        {
            var api = new Api();
            api.Login();
            // Clearing only the explicit token leaves a session that may not even read
            // getUserInfo.
            api.ExplicitToken = "";
            Assert.Equal("error.unauthorizedQuery", api.Call("getUserInfo")["data"]);
        }

        [Fact]
        public void UnknownActionWithFullSessionIsUndefined()
        {
            var api = new Api();
            api.Login();
            // The same unknown action gives a different error depending on whether a survey is
            // named: with survey 1 the action is rejected, and without one the survey lookup fails
            // first.
            Assert.Equal("error.undefinedTypeOfQuery", api.Call("noSuchAction", ("survey", "1"))["data"]);
            Assert.Equal("error.cannotFoundSurvey", api.Call("noSuchAction")["data"]);
        }

        [Fact]
        public void LogoutSucceeds()
        {
            var api = new Api();
            api.Login();
            var answer = api.Call("logout");
            Assert.Equal(1, answer["success"]);
            // After logout the answer carries an empty token.
            Assert.Equal("", answer["token"]);
        }

        [Fact]
        public void LoadLocaleRedirectsToTheLocaleScript()
        {
            var api = new Api();
            var reply = api.Get(("action", "loadLocale"), ("locale", "en"));
            // The request is answered with a 302 and not followed, because Site turns off
            // automatic redirects.
            Assert.Equal(HttpStatusCode.Found, reply.Status);
            // Location is resolved against BaseUrl, so relative and absolute values compare the
            // same way; only the path and the start of the query are checked.
            Assert.StartsWith("/Scripts/Locale/en.js?dmy=", new System.Uri(new System.Uri(Site.BaseUrl), reply.Headers["Location"]).PathAndQuery);
            Assert.Equal(HttpStatusCode.OK, api.GetPath("Scripts/Locale/en.js").Status);

            var unknown = api.Get(("action", "loadLocale"), ("locale", "xx"));
            // An unknown locale gets a 200 with an empty body rather than a redirect.
            Assert.Equal(HttpStatusCode.OK, unknown.Status);
            Assert.Equal("", unknown.Body);
        }

        [Fact]
        public void CreateIFrameWritesThePageForTheGivenId()
        {
            var api = new Api();
            api.Login();
            // Tokens are posted here as plain form fields next to the id, instead of going through
            // Call.
            var withId = api.Post(("action", "createIFrame"), ("token", api.Token), ("explicitToken", api.ExplicitToken), ("id", "frame1"));
            Assert.StartsWith("text/html", withId.Headers["Content-Type"]);
            // The page finds the client through the parent's AMD loader.
            var script = withId.Body.Substring(withId.Body.IndexOf("(function"));
            // The stub gives node what the page script reads: a parent window with define,
            // define.amd and a require that returns iFrames.frame1.setContext, which prints
            // "context set".
            script = "var window = { parent: { define: function () {}, require: function () { return { iFrames: { frame1: { setContext: function () { console.log('context set'); } } } }; } } };\n"
                + "window.parent.define.amd = {}; function alert(m) { console.log(m); }\n" + script.Substring(0, script.IndexOf("</script>"));
            // The password is empty and the call is '', so node prints "context set" and then an
            // empty line, and the trimmed output starts with it.
            Assert.StartsWith("context set", Site.EncryptPassword(script, "", "''"));

            // An answer to a form posted from that iframe calls back the frame of the given id.
            var answer = api.Post(("action", "getUserInfo"), ("token", api.Token), ("explicitToken", api.ExplicitToken), ("fromIFrame", "frames\\left")).Body;
            // The C# literal 'frames\\\\left' becomes the JS string frames\left, which is the same
            // key as the posted fromIFrame value frames\left.
            script = "var window = { parent: { syvonixVista: { iFrames: { 'frames\\\\left': { callback: function (a) { console.log('called back ' + a[0].success); } } } } } };\n"
                + answer.Substring(answer.IndexOf("(function")).Replace("</script>", "");
            Assert.StartsWith("called back 1", Site.EncryptPassword(script, "", "''"));

            var withoutId = api.Post(("action", "createIFrame"), ("token", api.Token), ("explicitToken", api.ExplicitToken));
            // Without an id the page carries an error message and no setContext call.
            Assert.Contains("Expected `id` parameter", withoutId.Body);
            Assert.DoesNotContain("setContext", withoutId.Body);
        }

        [Fact]
        public void RequestValidationErrorIsAnsweredAsJson()
        {
            // A login value holding markup trips the server's request validation before any login
            // logic runs.
            var reply = new Api().Post(("action", "login"), ("login", "<script>alert(1)</script>"));
            // The failure still comes back as status 200, so the client can read it as a normal
            // JSON answer.
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            var answer = Api.Answer(reply);
            Assert.Equal(0, answer["success"]);
            Assert.Equal(10, answer["severity"]);
            Assert.Contains("potentially dangerous", (string)answer["data"]);
        }

        [Fact]
        public void CallsFromOtherPagesAreRefused()
        {
            // The site expects a Referer header; with none it returns a text message instead of a
            // JSON answer.
            var none = new Api(referrer: null).Get(("action", "getUserInfo"));
            Assert.Contains("have to be called using an JAVASCRIPT request", none.Body);

            // A Referer from another host is refused with a JSON error at severity 10.
            var other = Api.Answer(new Api(referrer: "http://elsewhere.example/page").Get(("action", "getUserInfo")));
            Assert.Equal("error.pageNotAllowedToQuery", other["data"]);
            Assert.Equal(10, other["severity"]);
        }
    }
}
