/*
 * Drives the running site over HTTP through Api clients and checks how its getUserInfo, login and
 * saveUserInfo actions answer. Each test makes fresh clients and signs in a seeded account, or
 * presents a credential built here: an SSO key or an SSO cookie encrypted under SharedKey. It then
 * checks the token, data and success fields of the answer. Some tests change a seeded account
 * (login, default survey, password) and set it back at the end, so later sign-ins with Password
 * still work. ViewerApp is read from the site's source file when the class loads, so a run needs
 * that file at the relative path above the test output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using ElvoZa.Security;
using SyvonixVistaCmn.Security.Cryptography;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>
    /// Sign-in variants (explicit token, SSO key, SSO cookie, single sessions), the account rules
    /// and the user's own settings. The seed gives the users member, analyst, disabled, deleted,
    /// expired, oldpass and solo the password Member#2026, and tokenuser Token#2026.
    /// </summary>
    public class AccountTests
    {
        const string Password = "Member#2026";

        /// <summary>The client application whose sessions the sign-in code times out and keeps single,
        /// as the site's code compares it (read from that code).</summary>
        static readonly string ViewerApp = System.Text.RegularExpressions.Regex.Match(System.IO.File.ReadAllText(System.IO.Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/BrivaRix/Models/XTabAjaxEmbed.UsersQuestionsAndTokens.cs")), "applicationName == \"(\\w+)\"").Groups[1].Value;

        /// <summary>SyvonixPortalSharedKey of the site's Web.config: the portal encrypts SSO keys and cookies with it.</summary>
        const string SharedKey = "<PORTAL_SHARED_KEY_PLACEHOLDER>";

        /// <summary>
        /// The admin account's authenticity token: an SSO key built from it signs in as the user
        /// whose login is admin, as the SSO key test asserts.
        /// </summary>
        const string AdminAuthenticityToken = "f3b1c9e2a4d84e6b9c0a7d5e3f2b1a90";

        /// <summary>
        /// Formats now plus the given minutes as an OLE Automation date with the invariant culture,
        /// so the decimal separator is a dot on any machine and the number stays valid inside the
        /// JSON that SsoKey builds; OADate(10) is ten minutes ahead, OADate(-10) ten minutes past.
        /// </summary>
        static string OADate(double minutes) => DateTime.Now.AddMinutes(minutes).ToOADate().ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// The key is the JSON text with the token and a bare-number expiry, encrypted with Triple
        /// DES under SharedKey; the site finds the user by that authenticity token.
        /// </summary>
        static string SsoKey(string token, double minutes) => new CryptographyEngine(CryptographyEngine.AlgorithmType.Tripledes)
            .Encrypt("{\"token\":\"" + token + "\",\"expiredAt\":" + OADate(minutes) + "}", SharedKey);

        /// <summary>
        /// The answer's data field holds the user as a JSON string, so it is parsed a second time
        /// before login is read.
        /// </summary>
        static string UserLogin(Dictionary<string, object> answer) =>
            (string)((Dictionary<string, object>)Api.Parse((string)answer["data"]))["login"];

        /// <summary>getUserInfo with the SSO cookie; answers the JSON and the Set-Cookie header.</summary>
        static (Dictionary<string, object> Answer, string SetCookie) GetWithSsoCookie(string value)
        {
            // UseCookies is off so that the Cookie header set by hand below is sent as is, instead
            // of the handler's own cookie container.
            using (var client = new HttpClient(new HttpClientHandler { UseCookies = false }))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Site.BaseUrl + Site.Handler + "?action=getUserInfo");
                request.Headers.Referrer = new Uri(Site.BaseUrl);
                // The encrypted value is escaped so that characters with a meaning in a cookie
                // header, such as ';' or '=', cannot split it.
                request.Headers.Add("Cookie", "SyvonixVistaSSO=" + Uri.EscapeDataString(value));
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // The body is a JSON array, which Api.Parse gives as object[]; the answer is
                    // its first element.
                    var answer = (Dictionary<string, object>)((object[])Api.Parse(body))[0];
                    IEnumerable<string> cookies;
                    // TryGetValues leaves cookies null when no Set-Cookie header came back, hence
                    // the empty fallback; several cookies are joined by newlines so one Contains
                    // check covers them all.
                    response.Headers.TryGetValues("Set-Cookie", out cookies);
                    return (answer, string.Join("\n", cookies ?? new string[0]));
                }
            }
        }

        [Fact]
        public void ExplicitTokenOpensWritesOnlyForItsOwnUser()
        {
            var admin = new Api();
            admin.Login();
            // A saveUserInfo with no fields changes nothing but still needs write access, so
            // success shows that the client's own explicit token opens writes.
            Assert.Equal(1, admin.Call("saveUserInfo")["success"]);
            // A timer call does not renew the explicit token.
            Assert.Equal(admin.ExplicitToken, admin.Call("getUserInfo", ("timer", "1"))["explicitToken"]);

            var member = new Api();
            member.Login("member", Password);
            // The admin client keeps the rest of its own sign-in but now sends the member's
            // explicit token, and the write is refused because the token is not its user's.
            admin.ExplicitToken = member.ExplicitToken;
            Assert.Equal("error.unauthorizedQuery", admin.Call("saveUserInfo")["data"]);
            admin.ExplicitToken = "forged";
            // A token no sign-in ever issued gets the same error, so the answer does not tell a
            // foreign token from an unknown one.
            Assert.Equal("error.unauthorizedQuery", admin.Call("saveUserInfo")["data"]);
        }

        [Fact]
        public void SsoKeySignsInAndTimesOutForTheViewerApp()
        {
            var api = new Api();
            var valid = Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", SsoKey(AdminAuthenticityToken, 10))));
            Assert.Equal("admin", UserLogin(valid));
            // Signing in by SSO key also issues an explicit token for the calls that follow.
            Assert.NotEqual("", valid["explicitToken"]);

            var expired = SsoKey(AdminAuthenticityToken, -10);
            // The expiry is enforced only for the viewer app: the same expired key still signs in
            // when no appName is sent.
            Assert.Equal("admin", UserLogin(Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", expired)))));
            var timedOut = Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", expired), ("appName", ViewerApp)));
            // A timed-out key gives no user at all: only the sessionTimeout token, with empty
            // data.
            Assert.Equal("sessionTimeout", timedOut["token"]);
            Assert.Equal("", timedOut["data"]);

            // A key that decrypts but holds no known token gets an error message, while one that
            // cannot be decrypted just asks for a login.
            var unknown = Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", SsoKey("unknown", 10))));
            Assert.Equal("error.invalidAuthenticityToken", unknown["data"]);
            Assert.Equal("requireLogin", Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", "not a key")))["token"]);
        }

        [Fact]
        public void ExplicitTokenAndPasswordSignIn()
        {
            var api = new Api();
            // This key's token belongs to a user whose password is not Password, and the explicit
            // token it yields names that user to the login action in place of a login name.
            var token = (string)Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", SsoKey("208f9ede6af149629168eccd81effbcb", 10))))["explicitToken"];
            // The password is sent in the encrypted form that api.Encrypt gives, as every password
            // in these tests is.
            Func<string, Dictionary<string, object>> login = p => Api.Answer(api.Post(("action", "login"), ("explicitToken", token), ("password", api.Encrypt(p))));
            Assert.Equal(1, login("Token#2026")["success"]);
            // A wrong password on this explicit-token path answers error.incorrectPassword, unlike
            // error.incorrectLoginOrPwd on the login-name path.
            Assert.Equal("error.incorrectPassword", login(Password)["data"]);
            // The administrator's quick-test password is off while its setting is empty.
            token = (string)Api.Answer(api.Get(("action", "getUserInfo"), ("ssoKey", SsoKey(AdminAuthenticityToken, 10))))["explicitToken"];
            Assert.Equal("error.incorrectPassword", login("<ADMINISTRATOR_TEST_PASSWORD>")["data"]);
        }

        [Fact]
        public void SsoCookieSignsInOnceAndIsExpiredInTheAnswer()
        {
            // The cookie names the user by email as identity, not by token, and expires ten
            // minutes ahead.
            var data = new Dictionary<string, string> { { "identity", "admin@brivarix.local" }, { "expiredAt", OADate(10) } };
            var signedIn = GetWithSsoCookie(Cryptography.EncryptDictionary(data, SharedKey));
            Assert.Equal("admin", UserLogin(signedIn.Answer));
            // The answer clears the cookie with an empty value and an expiry in the past, so the
            // browser drops it and the cookie signs in only once.
            Assert.Contains("SyvonixVistaSSO=;", signedIn.SetCookie);
            // "expires=" is 8 characters, so Substring(8) leaves only the date.
            var expires = signedIn.SetCookie.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("expires="));
            // Parse turns the GMT date into local time, so it compares directly with DateTime.Now.
            Assert.True(DateTime.Parse(expires.Substring(8), CultureInfo.InvariantCulture) < DateTime.Now);

            data["identity"] = "nobody@brivarix.local";
            // An unknown identity only asks for a login, with no error message.
            Assert.Equal("requireLogin", GetWithSsoCookie(Cryptography.EncryptDictionary(data, SharedKey)).Answer["token"]);
            // The same data under another key cannot be decrypted by the site, so it too only asks
            // for a login.
            Assert.Equal("requireLogin", GetWithSsoCookie(Cryptography.EncryptDictionary(data, "another key")).Answer["token"]);
            Assert.Equal("requireLogin", GetWithSsoCookie("not a cookie").Answer["token"]);
        }

        [Fact]
        public void SecondViewerSessionMustConfirmAndDisconnectsTheFirst()
        {
            var first = new Api();
            var answer = Api.Answer(first.Post(("action", "login"), ("login", "solo"), ("password", first.Encrypt(Password)), ("appName", ViewerApp)));
            // The answer's token and explicit token are copied onto the client, so that its last
            // call goes out as this first session.
            first.Token = (string)answer["token"];
            first.ExplicitToken = (string)answer["explicitToken"];

            var second = new Api();
            // A second viewer sign-in to the same account is held back: it answers
            // confirmSessionDisconnection with an explicit token, which the follow-up posts send
            // instead of login and password.
            var pending = Api.Answer(second.Post(("action", "login"), ("login", "solo"), ("password", second.Encrypt(Password)), ("appName", ViewerApp)));
            Assert.Equal("confirmSessionDisconnection", pending["token"]);
            var login = new[] { ("action", "login"), ("appName", ViewerApp), ("explicitToken", (string)pending["explicitToken"]) };
            // Answering false leaves the second client signed out; the refusal does not use up the
            // pending token, since the same one is confirmed next.
            Assert.Equal("requireLogin", Api.Answer(second.Post(login.Append(("confirmSessionDisconnection", "false")).ToArray()))["token"]);
            var confirmed = Api.Answer(second.Post(login.Append(("confirmSessionDisconnection", "true")).ToArray()));
            Assert.Equal(1, confirmed["success"]);
            Assert.NotEqual("confirmSessionDisconnection", confirmed["token"]);

            // The first session learns on its next viewer call that the second one pushed it out.
            Assert.Equal("sessionDisconnected", first.Call("getUserInfo", ("appName", ViewerApp))["token"]);
        }

        [Fact]
        public void LoginRefusesDisabledDeletedLicenceExpiredAndPasswordExpiredAccounts()
        {
            // Every account here is given the right password, so each error comes from the
            // account's own state.
            Assert.Equal("error.userAccountDisabled", new Api().Login("disabled", Password)["data"]);
            Assert.Equal("error.userAccountDeleted", new Api().Login("deleted", Password)["data"]);
            Assert.Equal("error.licenseExpired", new Api().Login("expired", Password)["data"]);
            Assert.Equal("error.passwordExpired", new Api().Login("oldpass", Password)["data"]);
        }

        [Fact]
        public void SaveUserInfoChangesTheAccountSettings()
        {
            var api = new Api();
            api.Login("member", Password);
            // The default survey goes by name and the language by code, while the read-back shows
            // ids: 1 for that seeded survey and 2 for French.
            api.Call("saveUserInfo", ("name", "Anne Member"), ("defaultSurvey", "Customer satisfaction"), ("language", "fr"),
                ("email", "anne@brivarix.local"), ("uiPreferences", "{\"theme\":\"dark\"}"), ("login", "anne"));
            var user = (Dictionary<string, object>)Api.Parse((string)api.Call("getUserInfo")["data"]);
            Assert.Equal("anne", user["login"]);
            Assert.Equal("Anne Member", user["name"]);
            Assert.Equal(1, user["defaultSurvey"]);
            Assert.Equal(2, user["language"]);
            // The email is stored encrypted but read back in plain form.
            Assert.Equal("anne@brivarix.local", user["email"]);
            Assert.Equal("{\"theme\":\"dark\"}", user["uiPreferences"]);
            // A fresh client signs in under the new login with the unchanged password.
            Assert.Equal(1, new Api().Login("anne", Password)["success"]);
            // Sets the login back and clears the default survey: 0 is accepted as "no default",
            // while -5 below is refused.
            Assert.Equal(1, api.Call("saveUserInfo", ("login", "member"), ("defaultSurvey", "0"))["success"]);

            // An unknown id, a negative id and an unknown name all give the same error.
            Assert.Equal("error.cannotFoundSurvey", api.Call("saveUserInfo", ("defaultSurvey", "9999"))["data"]);
            Assert.Equal("error.cannotFoundSurvey", api.Call("saveUserInfo", ("defaultSurvey", "-5"))["data"]);
            Assert.Equal("error.cannotFoundSurvey", api.Call("saveUserInfo", ("defaultSurvey", "No such survey"))["data"]);
            Assert.Equal("error.cannotFoundTheSpecifyLanguage", api.Call("saveUserInfo", ("language", "xx"))["data"]);
            // A call with one bad field saves none of its fields: the name sent with the bad email
            // is not stored, as the next line checks.
            Assert.Equal("error.invalidEmailAddress", api.Call("saveUserInfo", ("name", "Not saved"), ("email", "anne@"))["data"]);
            Assert.Equal("Anne Member", ((Dictionary<string, object>)Api.Parse((string)api.Call("getUserInfo")["data"]))["name"]);
        }

        [Fact]
        public void SaveUserInfoChangesThePasswordToOneOfTheRightsQuality()
        {
            var api = new Api();
            api.Login("analyst", Password);
            // Sends the current, new and confirming passwords, each encrypted as the site expects.
            Dictionary<string, object> Change(string actual, string password, string confirm) => api.Call("saveUserInfo",
                ("passwordActual", api.Encrypt(actual)), ("password", api.Encrypt(password)), ("passwordConfirm", api.Encrypt(confirm)));

            // A new password alone is refused before any check of its value.
            Assert.Equal("error.expectedActualAndConfirmPassword", api.Call("saveUserInfo", ("password", api.Encrypt("Abcdef12")))["data"]);
            Assert.Equal("error.passwordDoesntMatchConfirm", Change(Password, "Abcdef12", "Abcdef13")["data"]);
            // A wrong current password gets the sign-in error, not an error of its own.
            Assert.Equal("error.incorrectLoginOrPwd", Change("wrong", "Abcdef12", "Abcdef12")["data"]);
            // The analyst's right asks for good passwords: 8 characters of 3 kinds.
            Assert.Equal("error.expectedGoodPasswordQuality", Change(Password, "Abcdef1", "Abcdef1")["data"]);

            // Abcdef12 passes where Abcdef1 failed: upper case, lower case and digits, now with 8
            // characters instead of 7.
            Assert.Equal(1, Change(Password, "Abcdef12", "Abcdef12")["success"]);
            // The change is saved: the old password no longer signs in and the new one does.
            Assert.Equal("error.incorrectLoginOrPwd", new Api().Login("analyst", Password)["data"]);
            Assert.Equal(1, new Api().Login("analyst", "Abcdef12")["success"]);
            // Restores the seeded password so that other tests signing in as analyst with Password
            // keep working.
            Assert.Equal(1, Change("Abcdef12", Password, Password)["success"]);
        }
    }
}
