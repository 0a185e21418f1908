/*
 * Tests resources, contacts and sharings against the running site over HTTP. Upload posts
 * saveResource as a multipart form with HttpClient, carrying the tokens of a signed-in Api
 * session, and decodes the reply with Api.Answer like any other call. Download fetches
 * Resources.aspx by guid with no session. Entry builds one sharing entry as JSON, and Contacts
 * reduces a sharing list to sorted "type:guid" strings so comparisons ignore the server's order.
 * Tests pair the administrator with the "reader" account to check who may see and share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace BrivaRix.Tests
{
    public class SharingTests
    {
        /// <summary>
        /// Guid of the account that SignInAnalyst signs in as. A resource shared with it shows up
        /// in that session's getResources.
        /// </summary>
        const string Analyst = "2b7e9f10-3c4d-4e5f-8a9b-0c1d2e3f4a5b";
        /// <summary>
        /// The administrator's own user guid, which its contact list leaves out.
        /// </summary>
        const string Admin = "8d0c6a52-5b1e-4f0e-9a51-2f3c1d7e9b01";
        const string AdminGroup = "5f1e2d3c-4b5a-4969-8877-665544332211";
        const string OtherGroup = "6a2b3c4d-5e6f-4a1b-9c2d-3e4f5a6b7c8d";
        const string Company = "9c8b7a69-5847-4362-9150-a1b2c3d4e5f6";

        static Api SignIn(string login = Api.AdminLogin, string password = Api.AdminPassword)
        {
            var api = new Api();
            api.Login(login, password);
            return api;
        }

        /// <summary>
        /// The "reader" login plays the analyst in these tests.
        /// </summary>
        static Api SignInAnalyst() => SignIn("reader", "Reader#2026");

        /// <summary>Posts saveResource as a multipart form, with the file in `definition`.</summary>
        static Dictionary<string, object> Upload(Api api, string fileName, byte[] content, params (string Name, string Value)[] fields)
        {
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                // The action, survey and both session tokens are sent as plain form fields ahead
                // of the caller's fields.
                foreach (var f in new[] { ("action", "saveResource"), ("survey", "1"), ("token", api.Token), ("explicitToken", api.ExplicitToken) }.Concat(fields))
                    form.Add(new StringContent(f.Item2), f.Item1);
                // With no content, the form has no file part. Rename-only saves and the
                // missing-file errors are tested this way.
                if (content != null) form.Add(new ByteArrayContent(content), "definition", fileName);
                // .Result blocks until the post and the read of its body have completed.
                var body = client.PostAsync(Site.BaseUrl + Site.Handler, form).Result.Content.ReadAsStringAsync().Result;
                // Wraps the raw body in a Site.Reply so Api.Answer decodes it the same way it
                // decodes Api.Call replies.
                return Api.Answer(new Site.Reply { Body = body });
            }
        }

        /// <summary>Resources.aspx's answer for a guid.</summary>
        static (HttpStatusCode Status, string Type, byte[] Body) Download(string guid)
        {
            // No tokens are sent, so the file is fetched with only the guid in the query string.
            using (var client = new HttpClient())
            using (var reply = client.GetAsync(Site.BaseUrl + "Resources.aspx?guid=" + Uri.EscapeDataString(guid)).Result)
                return (reply.StatusCode, reply.Content.Headers.ContentType?.MediaType, reply.Content.ReadAsByteArrayAsync().Result);
        }

        static Dictionary<string, object> Data(Dictionary<string, object> answer)
        {
            Assert.True(1.Equals(answer["success"]), "failed: " + answer["data"]);
            return (Dictionary<string, object>)Api.Parse((string)answer["data"]);
        }

        static object[] List(Dictionary<string, object> answer)
        {
            Assert.True(1.Equals(answer["success"]), "failed: " + answer["data"]);
            return (object[])Api.Parse((string)answer["data"]);
        }

        /// <summary>
        /// Uploads a small text file named note.txt and returns the new resource's id.
        /// </summary>
        static int NewResource(Api api, string text = "hello") =>
            (int)Data(Upload(api, "note.txt", Encoding.UTF8.GetBytes(text)))["id"];

        static Dictionary<string, object> Share(Api api, string action, int resource, string sharings) =>
            api.Call(action, ("survey", "1"), ("resource", resource.ToString()), ("sharings", sharings));

        /// <summary>
        /// Permission and resharing are written as bare JSON numbers, and resharing defaults to 0.
        /// </summary>
        static string Entry(string type, string guid, int permission = 1, int resharing = 0) =>
            "{\"type\":\"" + type + "\",\"guid\":\"" + guid + "\",\"permission\":" + permission + ",\"resharing\":" + resharing + "}";

        /// <summary>
        /// An "all" entry has no guid, and concatenating the null gives just "all:".
        /// </summary>
        static string[] Contacts(object[] sharings) =>
            sharings.Cast<Dictionary<string, object>>().Select(s => s["type"] + ":" + s["guid"]).OrderBy(s => s).ToArray();

        [Fact]
        public void SaveResourceStoresTheFileThatResourcesAspxServes()
        {
            var api = SignIn();
            // Eight bytes that include 0 and 255, so the served body checks a byte-for-byte binary
            // round trip.
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 255 };
            var saved = Data(Upload(api, "logo.png", png, ("name", "Logo")));
            Assert.Equal("Logo", saved["name"]);
            Assert.Equal("image/png", saved["mimeType"]);
            Assert.Contains(List(api.Call("getResources")), r => ((Dictionary<string, object>)r)["id"].Equals(saved["id"]));

            var served = Download((string)saved["guid"]);
            Assert.Equal(HttpStatusCode.OK, served.Status);
            Assert.Equal("image/png", served.Type);
            Assert.Equal(png, served.Body);

            // Renaming without a file keeps the content; a new resource needs one.
            var renamed = Data(Upload(api, null, null, ("id", saved["id"].ToString()), ("name", "Renamed")));
            // The size is still 8, the byte count of the first upload.
            Assert.Equal(8, renamed["size"]);
            Assert.Equal("error.expectedResourceFile", Upload(api, null, null, ("name", "empty"))["data"]);
            Assert.Equal("error.cannotFoundResource", Upload(api, null, null, ("id", "999999"))["data"]);
            // A non-numeric id gives invalidResourceId, while an unknown numeric id gives
            // cannotFoundResource.
            Assert.Equal("error.invalidResourceId", Upload(api, null, null, ("id", "abc"))["data"]);
        }

        [Fact]
        public void DeleteResourceHidesItAndResourcesAspxAnswersGone()
        {
            var api = SignIn();
            var saved = Data(Upload(api, "gone.txt", Encoding.UTF8.GetBytes("bye")));
            var id = saved["id"].ToString();
            // A second delete of the same id reports cannotFoundResource, and so does a delete
            // with no id at all.
            Assert.Equal(true, Data(api.Call("deleteResource", ("survey", "1"), ("id", id)))["isDeleted"]);
            Assert.DoesNotContain(List(api.Call("getResources")), r => ((Dictionary<string, object>)r)["id"].Equals(saved["id"]));
            Assert.Equal("error.cannotFoundResource", api.Call("deleteResource", ("survey", "1"), ("id", id))["data"]);
            Assert.Equal("error.cannotFoundResource", api.Call("deleteResource", ("survey", "1"))["data"]);

            // Resources.aspx answers Gone for a deleted resource, NotFound for an unknown guid and
            // BadRequest for an empty one.
            Assert.Equal(HttpStatusCode.Gone, Download((string)saved["guid"]).Status);
            Assert.Equal(HttpStatusCode.NotFound, Download("no-such-guid").Status);
            Assert.Equal(HttpStatusCode.BadRequest, Download("").Status);
        }

        [Fact]
        public void ContactsAreTheGroupsUsersTheGroupsAndTheCompany()
        {
            var admin = Contacts(List(SignIn().Call("getContacts")));
            // Assert.Subset passes when every listed contact is among the admin's contacts. The
            // admin may see more.
            Assert.Subset(new HashSet<string>(admin), new HashSet<string> { "all:", "company:" + Company, "group:" + AdminGroup, "group:" + OtherGroup, "user:" + Analyst });
            Assert.DoesNotContain("user:" + Admin, admin);
            // A right without seeAllContacts sees its own group only, and not everyone.
            var reader = Contacts(List(SignInAnalyst().Call("getContacts")));
            Assert.Subset(new HashSet<string>(reader), new HashSet<string> { "company:" + Company, "group:" + AdminGroup, "user:" + Admin });
            Assert.DoesNotContain("all:", reader);
            Assert.DoesNotContain("group:" + OtherGroup, reader);
        }

        [Fact]
        public void SaveGetAndDeleteSharingOfAResource()
        {
            var api = SignIn();
            var id = NewResource(api);
            // A new resource starts with no sharings while the survey's default sharings are
            // empty.
            Assert.Empty(List(api.Call("getSharings", ("survey", "1"), ("resource", id.ToString()))));

            // The requester's own entry and an unknown contact are skipped.
            var all = "[" + string.Join(",", Entry("user", Analyst), Entry("group", OtherGroup, 2), Entry("company", Company),
                "{\"type\":\"all\",\"permission\":1}", Entry("user", Admin, 3), Entry("user", "unknown")) + "]";
            // The reply lists the resource's sharings after the save. The requester's own entry
            // and the unknown guid are gone.
            Assert.Equal(new[] { "all:", "company:" + Company, "group:" + OtherGroup, "user:" + Analyst }, Contacts(List(Share(api, "saveSharing", id, all))));
            var listed = List(api.Call("getSharings", ("survey", "1"), ("resource", id.ToString()))).Cast<Dictionary<string, object>>();
            // The permission of 2 given for OtherGroup is kept, and its display name is filled in.
            Assert.Equal(2, listed.Single(s => s["guid"].Equals(OtherGroup))["permission"]);
            Assert.Equal("Analysts", listed.Single(s => s["guid"].Equals(OtherGroup))["name"]);

            // deleteSharing matches entries by type and guid, with no guid for "all", and answers
            // with the entries left.
            var left = List(Share(api, "deleteSharing", id, "[{\"type\":\"all\"}," + Entry("company", Company) + "]"));
            Assert.Equal(new[] { "group:" + OtherGroup, "user:" + Analyst }, Contacts(left));

            // The analyst sees the resource shared with it.
            Assert.Contains(List(SignInAnalyst().Call("getResources")), r => ((Dictionary<string, object>)r)["id"].Equals(id));
        }

        [Fact]
        public void SharingRequestsAreChecked()
        {
            var api = SignIn();
            var id = NewResource(api);
            // A permission of 4 is refused. Resharing takes 0 or 1, and 2 is refused.
            Assert.Equal("error.invalidPermissionParameter", Share(api, "saveSharing", id, "[" + Entry("user", Analyst, 4) + "]")["data"]);
            Assert.Equal("error.invalidResharingParameter", Share(api, "saveSharing", id, "[" + Entry("user", Analyst, 1, 2) + "]")["data"]);
            // Sharings must be a JSON array of known types. A deletion needs a guid for a user
            // entry, and a missing sharings field gives its own code.
            Assert.Equal("error.invalidSharingsParameter", Share(api, "saveSharing", id, "{}")["data"]);
            Assert.Equal("error.invalidSharingsParameter", Share(api, "saveSharing", id, "[" + Entry("robot", Analyst) + "]")["data"]);
            Assert.Equal("error.invalidSharingsParameter", Share(api, "deleteSharing", id, "[{\"type\":\"user\"}]")["data"]);
            Assert.Equal("error.expectedSharingsParameter", api.Call("saveSharing", ("survey", "1"), ("resource", id.ToString()))["data"]);
            Assert.Equal("error.cannotFoundResource", Share(api, "saveSharing", 999999, "[]")["data"]);
            // getSharings without a resource id is reported as an incomplete query.
            Assert.Equal("error.incompleteQuery", api.Call("getSharings", ("survey", "1"))["data"]);
            // None of the refused requests left a sharing on the resource.
            Assert.Empty(List(api.Call("getSharings", ("survey", "1"), ("resource", id.ToString()))));
        }

        [Fact]
        public void OnlyTheCreatorOrAResharerSharesAndTheCreatorIsLeftOut()
        {
            var admin = SignIn();
            var id = NewResource(admin);
            var analyst = SignInAnalyst();
            Assert.DoesNotContain(List(analyst.Call("getResources")), r => ((Dictionary<string, object>)r)["id"].Equals(id));
            // A user who neither created the resource nor was given resharing on it may not share
            // it.
            Assert.Equal("error.notAllowedToShareThisItem", Share(analyst, "saveSharing", id, "[" + Entry("group", AdminGroup) + "]")["data"]);

            // Resharing 1 gives the analyst the right to pass the resource on.
            Share(admin, "saveSharing", id, "[" + Entry("user", Analyst, 1, 1) + "]");
            // The creator and a group outside the analyst's contacts are skipped; everyone needs seeAllContacts.
            var shared = List(Share(analyst, "saveSharing", id, "[" + Entry("user", Admin) + "," + Entry("group", AdminGroup) + "," + Entry("group", OtherGroup) + "]"));
            // The reply holds all of the resource's sharings, so the analyst's own entry from the
            // admin's share is listed next to the new group.
            Assert.Equal(new[] { "group:" + AdminGroup, "user:" + Analyst }, Contacts(shared));
            Assert.Equal("error.notAllowedToShareWithEveryBody", Share(analyst, "saveSharing", id, "[{\"type\":\"all\"}]")["data"]);
        }

        [Fact]
        public void DefaultSharingsAreGivenToNewItems()
        {
            var api = SignIn();
            try
            {
                // The survey's sharings setting is the default list given to new items, and it is
                // validated like saveSharing.
                Assert.Equal(1, api.Call("saveSurveySettings", ("survey", "1"), ("sharings", "[" + Entry("group", OtherGroup, 2) + ",{\"type\":\"all\",\"permission\":1}]"))["success"]);
                Assert.Equal("error.invalidPermissionParameter", api.Call("saveSurveySettings", ("survey", "1"), ("sharings", "[" + Entry("group", OtherGroup, 4) + "]"))["data"]);
                var sharings = List(api.Call("getSharings", ("survey", "1"), ("resource", NewResource(api).ToString())));
                Assert.Equal(new[] { "all:", "group:" + OtherGroup }, Contacts(sharings));
            }
            finally
            {
                // Resetting the defaults to empty keeps later resources, here and in other tests,
                // unshared at creation.
                api.Call("saveSurveySettings", ("survey", "1"), ("sharings", "[]"));
            }
            // After the reset, a new resource again gets no sharings.
            Assert.Empty(List(api.Call("getSharings", ("survey", "1"), ("resource", NewResource(api).ToString()))));
        }
    }
}
