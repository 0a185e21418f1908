/*
 * Checks portfolios over HTTP: saving, listing, renaming and deleting them, their items and item
 * order, links and their settings, layouts, uploaded themes and exports. It also checks what a
 * visitor may do when signed in by a link id or a token instead of a session. Most tests build a
 * fresh portfolio through MakePortfolio under a random name from Unique, so tests share no records
 * and the seeded survey counts stay fixed. Visit posts from a new Api with no login, so only the
 * fields it is given can authorize the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using MySqlConnector;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>Portfolios, items, links, layouts and themes; sign-ins by link and tokens; the link
    /// page. Each test makes its own portfolio (seed: survey 1, 30 interviews, 20 men; the
    /// sub-population 1 "Men"; the profile 1 "About you"; the layout 1, default.html).</summary>
    public class PortfolioTests
    {
        /// <summary>
        /// Signs in with the Api's default login; this session owns the portfolios each test
        /// creates.
        /// </summary>
        static Api SignIn()
        {
            var api = new Api();
            api.Login();
            return api;
        }

        /// <summary>
        /// Fails the test, showing the data, unless success is 1. It returns the whole answer for
        /// callers that need fields other than data.
        /// </summary>
        static Dictionary<string, object> Ok(Dictionary<string, object> answer)
        {
            Assert.True(1.Equals(answer["success"]), "failed: " + answer["data"]);
            return answer;
        }

        /// <summary>
        /// Returns dynamic, so tests can index nested objects and arrays without casts. A failed
        /// call stops the test here.
        /// </summary>
        static dynamic Data(Dictionary<string, object> answer) => Api.Parse((string)Ok(answer)["data"]);

        static dynamic Data(Api api, string action, params (string, string)[] fields) => Data(api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray()));

        /// <summary>
        /// Reads data without checking success, for calls that are expected to be refused.
        /// </summary>
        static string Error(Api api, string action, params (string, string)[] fields) =>
            (string)api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray())["data"];

        /// <summary>An action called with no session, signed in by the fields (linkId, a token).</summary>
        static Dictionary<string, object> Visit(string action, params (string, string)[] fields) =>
            Api.Answer(new Api().Post(new[] { ("action", action) }.Concat(fields).ToArray()));

        /// <summary>
        /// Takes a 12-hex-digit slice of a new GUID, so names and link ids stay distinct across
        /// tests and runs. For example, Unique("P") gives "P" followed by 12 hex digits.
        /// </summary>
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Picks each object's id from a parsed array and keeps the list order, so tests can assert
        /// ordering.
        /// </summary>
        static List<object> Ids(dynamic list) => ((object[])list).Select(i => ((Dictionary<string, object>)i)["id"]).ToList();

        /// <summary>A portfolio with a cross-tab (GENDER by AGE on a temporary sub-population of
        /// AGE 1 and 2) and a raw data listing (GENDER, SATISFACTION): their ids.</summary>
        static (int Portfolio, int XTab, int Raw) MakePortfolio(Api api)
        {
            // Assigning to int converts the dynamic id. Items are then saved with id 0, which
            // creates new ones in this portfolio.
            int portfolio = Data(api, "savePortfolio", ("name", Unique("P")))["id"];
            // The cross-tab's type is given as the word xtab and the listing's as the number 3, so
            // both forms are accepted. The temporary sub-population is a script that keeps AGE
            // codes up to 2.
            int xtab = Data(api, "savePortfolioItem", ("portfolio", portfolio.ToString()), ("id", "0"), ("name", "Ages"), ("type", "xtab"),
                ("definition", "{\"rows\":\"GENDER\",\"columns\":\"AGE\",\"title\":\"Young\",\"subPopulation\":{\"script\":\"^AGE^ <= 2\"}}"))["id"];
            int raw = Data(api, "savePortfolioItem", ("portfolio", portfolio.ToString()), ("id", "0"), ("name", "List"), ("type", "3"),
                ("definition", "{\"questions\":\"GENDER|SATISFACTION\"}"))["id"];
            return (portfolio, xtab, raw);
        }

        static string Link(Api api, int portfolio, params (string, string)[] fields)
        {
            // Link ids must be unique, so each call draws a fresh one. Any extra fields set the
            // link's options.
            var linkId = Unique("l");
            Data(api, "savePortfolioLink", new[] { ("id", "0"), ("portfolio", portfolio.ToString()), ("linkId", linkId) }.Concat(fields).ToArray());
            return linkId;
        }

        /// <summary>The grand total of a displayed page (JSON).</summary>
        static double Total(Dictionary<string, object> answer)
        {
            // Reads the first table's rows and takes the last value of the last row whose
            // calculation is Count.
            var rows = ((object[])Data(answer)["tables"][0]["rows"]).Cast<dynamic>();
            return Convert.ToDouble(((object[])rows.Last(r => r["calculation"] == "Count")["values"]).Last());
        }

        /// <summary>
        /// Sends a GET with no session and the fields escaped into the query string. MediaType is
        /// null when the reply has no content type.
        /// </summary>
        static (HttpStatusCode Status, string Type, byte[] Body) Download(string path, params (string Name, string Value)[] fields)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                var query = string.Join("&", fields.Select(f => f.Name + "=" + Uri.EscapeDataString(f.Value)));
                using (var reply = client.GetAsync(Site.BaseUrl + path + "?" + query).Result)
                    return (reply.StatusCode, reply.Content.Headers.ContentType?.MediaType, reply.Content.ReadAsByteArrayAsync().Result);
            }
        }

        /// <summary>
        /// Posts the CSS as the definition file part together with the session's tokens, since
        /// savePortfolioLinkTheme takes its theme as an upload.
        /// </summary>
        static Dictionary<string, object> Upload(Api api, string fileName, string css, string name)
        {
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                foreach (var f in new[] { ("action", "savePortfolioLinkTheme"), ("survey", "1"), ("token", api.Token), ("explicitToken", api.ExplicitToken), ("name", name) })
                    form.Add(new StringContent(f.Item2), f.Item1);
                form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(css)), "definition", fileName);
                return Api.Answer(new Site.Reply { Body = client.PostAsync(Site.BaseUrl + Site.Handler, form).Result.Content.ReadAsStringAsync().Result });
            }
        }

        /// <summary>Runs the SQL with @name bound to the value.</summary>
        static void Sql(string sql, string name)
        {
            // Connects to the local test database, whose name may come from BRIVARIX_DB_NAME. The
            // value is bound as @name, not pasted into the SQL text.
            using (var connection = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=" + (Environment.GetEnvironmentVariable("BRIVARIX_DB_NAME") ?? "brivarix") + ";User ID=brivarix;Password=brivarix;"))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void PortfoliosAreSavedListedRenamedAndDeleted()
        {
            var api = SignIn();
            var name = Unique("P");
            int id = Data(api, "savePortfolio", ("name", name))["id"];
            Assert.Contains(id, Ids(Data(api, "getPortfolios")));
            // getPortfolio also finds a portfolio by the name given in the portfolio field.
            Assert.Equal(id, Data(api, "getPortfolio", ("portfolio", name))["id"]);
            Assert.Equal(name + "2", Data(api, "savePortfolio", ("id", id.ToString()), ("name", name + "2"))["name"]);
            Assert.Equal(true, Data(api, "deletePortfolio", ("id", id.ToString()))["isDeleted"]);
            Assert.DoesNotContain(id, Ids(Data(api, "getPortfolios")));
            // A deleted portfolio answers error.portfolioDeleted to both get and delete, not a
            // not-found code.
            Assert.Equal("error.portfolioDeleted", Error(api, "getPortfolio", ("id", id.ToString())));
            Assert.Equal("error.portfolioDeleted", Error(api, "deletePortfolio", ("id", id.ToString())));
            // A non-numeric id has its own error code.
            Assert.Equal("error.invalidPortfolioId", Error(api, "savePortfolio", ("id", "abc")));
        }

        [Fact]
        public void ItemsKeepTheirDefinitionsAndAreComputedFromThem()
        {
            var api = SignIn();
            var (portfolio, xtab, raw) = MakePortfolio(api);
            var p = ("portfolio", portfolio.ToString());
            var item = Data(api, "getPortfolioItem", ("id", xtab.ToString()));
            // Rows and columns sent as shortcut strings come back as arrays of objects, each
            // carrying its shortcut.
            Assert.Equal(new object[] { "Young", "GENDER", "AGE" }, new[] { item["definition"]["title"], item["definition"]["rows"][0]["shortcut"], item["definition"]["columns"][0]["shortcut"] });
            // The temporary sub-population is kept by its script: the item counts what the same request counts.
            var stored = Total(api.Call("display", ("survey", "1"), ("portfolioItem", xtab.ToString()), ("format", "json")));
            Assert.Equal(Total(api.Call("display", ("survey", "1"), ("rows", "GENDER"), ("columns", "AGE"), ("format", "json"), ("subPopulation", "{\"script\":\"^AGE^ <= 2\"}"))), stored);
            // A total between 1 and 29 out of 30 interviews shows the stored sub-population
            // filtered some interviews out without emptying the table.
            Assert.InRange(stored, 1, 29);
            // The listing has no sub-population, so it counts all 30 seeded interviews.
            Assert.Equal(30, Data(api, "getInterviews", ("portfolioItem", raw.ToString()))["interviewCount"]);

            // The section page is sent HTML-escaped and contains a script tag. It is stored
            // unescaped, with the script element removed.
            int page = Data(api, "savePortfolioItem", p, ("id", "0"), ("name", "Intro"), ("type", "sectionPage"),
                ("definition", "&lt;h1&gt;Intro&lt;/h1&gt;&lt;script&gt;alert(1)&lt;/script&gt;"))["id"];
            Assert.Equal("<h1>Intro</h1>", Data(api, "getPortfolioItem", ("id", page.ToString()))["definition"]);
            Data(api, "deletePortfolioItem", ("id", page.ToString()));
            // After the page is deleted, only the two original items remain, in creation order.
            Assert.Equal(new object[] { xtab, raw }, Ids(Data(api, "getPortfolioItems", p)));

            // Creating an item without a definition is refused, and so is changing the cross-tab's
            // type to 2.
            Assert.Equal("error.expectedDefinition", Error(api, "savePortfolioItem", p, ("id", "0"), ("type", "1")));
            Assert.Equal("error.unsupportedType", Error(api, "savePortfolioItem", ("id", xtab.ToString()), ("type", "2")));
        }

        [Fact]
        public void ItemsMoveBeforeOrAfterAReference()
        {
            var api = SignIn();
            var (portfolio, xtab, raw) = MakePortfolio(api);
            // Type 0 gives a third item, Intro, with a plain text definition.
            int page = Data(api, "savePortfolioItem", ("portfolio", portfolio.ToString()), ("id", "0"), ("name", "Intro"), ("type", "0"), ("definition", "Intro"))["id"];
            var p = ("portfolio", portfolio.ToString());
            // Items and references are named by item name or by id, and firstitem and lastitem
            // stand for the ends of the list. Trace: [page, xtab, raw], then xtab after lastitem
            // gives [page, raw, xtab], then page after Ages gives [raw, xtab, page].
            Assert.Equal(new object[] { page, xtab, raw }, Ids(Data(api, "movePortfolioItems", p, ("items", "[\"Intro\"]"), ("before", "firstitem"))));
            Assert.Equal(new object[] { page, raw, xtab }, Ids(Data(api, "movePortfolioItems", p, ("items", "[" + xtab + "]"), ("after", "lastitem"))));
            Assert.Equal(new object[] { raw, xtab, page }, Ids(Data(api, "movePortfolioItems", p, ("items", "[" + page + "]"), ("after", "Ages"))));
            // Moving an item relative to itself, or giving both before and after, is refused.
            Assert.Equal("error.cannotMovePortfolioItemRelativeToItself", Error(api, "movePortfolioItems", p, ("items", "[\"Ages\"]"), ("before", "Ages")));
            Assert.Equal("error.couldNotContainsBeforeAndAfter", Error(api, "movePortfolioItems", p, ("items", "[1]"), ("before", "Ages"), ("after", "List")));
        }

        [Fact]
        public void LinksKeepTheirSettingsInTheShapeTheyAreSavedIn()
        {
            var api = SignIn();
            var (portfolio, xtab, _) = MakePortfolio(api);
            // The sub-population options are sent with words for visibility and selection mode,
            // and with names for the sub-populations.
            var subPopulation = "{\"visibility\":\"param\",\"selectionMode\":\"single\",\"default\":\"Men\",\"allowed\":[\"Men\"]}";
            var linkId = Link(api, portfolio, ("defaultPortfolioItem", xtab.ToString()), ("expireAt", "2099-01-31"), ("subPopulation", subPopulation),
                ("profileRows", "{\"visibility\":2,\"allowed\":[\"About you\"]}"), ("resources", "{\"footer\":{\"title\":\"(c)\"},\"other\":{}}"));
            var link = ((object[])Data(api, "getPortfolioLinks")).Cast<dynamic>().Single(l => l["linkId"] == linkId);
            // Trace: visibility param and selection single read back as 1. The default and allowed
            // Men each become a one-element array holding id 1. Profile visibility stays 2, the
            // expiry gains a midnight time, and the layout defaults to 1.
            Assert.Equal(new object[] { 1, 1, 1, 1, 2, "2099-01-31T00:00:00", 1 }, new object[] { link["subPopulation"]["visibility"], link["subPopulation"]["selectionMode"],
                link["subPopulation"]["default"][0], link["subPopulation"]["allowed"][0], link["profileRows"]["visibility"], link["expireAt"], link["layout"] });
            // footer is kept, while other, an empty object, is dropped without error; an empty
            // logo is refused below.
            Assert.Equal(new[] { "footer" }, ((Dictionary<string, object>)link["resources"]).Keys);
            // What the link answers is what it takes back.
            string key = link["id"].ToString();
            var id = ("id", key);
            // The numeric shape answered for subPopulation is serialized and saved back, and the
            // answer must equal what was read, so both shapes are accepted.
            var again = Data(api, "savePortfolioLink", id, ("subPopulation", new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(link["subPopulation"])));
            Assert.Equal(link["subPopulation"], again["subPopulation"]);

            // The refusals are: a link id already in use, a link id containing a space, an unknown
            // sub-population name, a logo resource with no parameters, and a new link with no
            // portfolio.
            Assert.Equal("error.portfolioLinkIdAlreadyUsed", Error(api, "savePortfolioLink", ("id", "0"), ("portfolio", portfolio.ToString()), ("linkId", linkId)));
            Assert.Equal("error.invalidPortfolioLinkIdFormat", Error(api, "savePortfolioLink", id, ("linkId", "a b")));
            Assert.Equal("error.cannotFoundSpecifySubPopulation", Error(api, "savePortfolioLink", id, ("subPopulation", "{\"allowed\":[\"None such\"]}")));
            Assert.Equal("error.expectedResourceParam", Error(api, "savePortfolioLink", id, ("resources", "{\"logo\":{}}")));
            Assert.Equal("error.expectedPortfolioParam", Error(api, "savePortfolioLink", ("id", "0")));
            Data(api, "deletePortfolioLink", id);
            // After deletion, the link's key no longer resolves.
            Assert.Equal("error.cannotFoundSpecifyPortfolioLink", Error(api, "deletePortfolioLink", id));
        }

        [Fact]
        public void LayoutsAndUploadedThemesAreListedExportedAndDeleted()
        {
            var api = SignIn();
            // The seeded layout's page, default.html, must be among the listed layouts.
            Assert.Contains("default.html", ((object[])Data(api, "getPortfolioLinkLayouts")).Select(l => ((dynamic)l)["pagePath"]));
            var name = Unique("T");
            int id = Data(Upload(api, "dark.css", "body { color: #333; }", name))["id"];
            // The extension check is case-sensitive, so .CSS is refused.
            Assert.Equal("error.invalidFileExtension", Upload(api, "dark.CSS", "x", name)["data"]);
            Assert.Contains(id, Ids(Data(api, "getPortfolioLinkThemes")));
            // exportTo is fetched by GET with the tokens in the query. The zip holds one entry
            // named after the theme, with its CSS unchanged.
            var zip = Download(Site.Handler, ("action", "exportTo"), ("survey", "1"), ("entity", "portfolioLinkTheme"), ("id", id.ToString()), ("token", api.Token), ("explicitToken", api.ExplicitToken));
            using (var archive = new ZipArchive(new MemoryStream(zip.Body)))
            using (var reader = new StreamReader(archive.Entries.Single().Open()))
                Assert.Equal((name + ".css", "body { color: #333; }"), (archive.Entries.Single().Name, reader.ReadToEnd()));
            Data(api, "deletePortfolioLinkTheme", ("id", id.ToString()));
            Assert.DoesNotContain(id, Ids(Data(api, "getPortfolioLinkThemes")));
        }

        [Fact]
        public void LinkVisitorsReachOnlyTheLinksActionsAndChoices()
        {
            var api = SignIn();
            var (portfolio, xtab, raw) = MakePortfolio(api);
            // Three links on the same portfolio differ only in sub-population. Visibility 1 lets
            // the visitor choose Men, visibility 0 hides the choice, and a default of Men fixes
            // it.
            var open = Link(api, portfolio, ("subPopulation", "{\"visibility\":1,\"allowed\":[\"Men\"]}"));
            var closed = Link(api, portfolio, ("subPopulation", "{\"visibility\":0,\"allowed\":[\"Men\"]}"));
            var fixedMen = Link(api, portfolio, ("subPopulation", "{\"default\":[\"Men\"]}"));
            Assert.Equal(new object[] { xtab, raw }, Ids(Data(Visit("getPortfolioLink", ("linkId", open)))["items"]));
            // A link visitor is refused actions outside the link's set, such as listing portfolios
            // or displaying an item by id.
            Assert.Equal("error.unauthorizedQuery", Visit("getPortfolios", ("linkId", open))["data"]);
            Assert.Equal("error.unauthorizedQuery", Visit("display", ("linkId", open), ("portfolioItem", xtab.ToString()))["data"]);
            // Local helper that counts interviews of the List item through a link; the item is
            // given by name, not by id.
            int Count(string linkId, params (string, string)[] fields) =>
                Data(Visit("getInterviews", new[] { ("linkId", linkId), ("portfolioItem", "List") }.Concat(fields).ToArray()))["interviewCount"];
            // Counts: the open link gives 30 unfiltered and 20 with Men chosen. The closed link
            // ignores the requested Men and gives 30. The link defaulting to Men gives 20 with no
            // request at all.
            Assert.Equal(new[] { 30, 20, 30, 20 }, new[] { Count(open), Count(open, ("subPopulation", "Men")), Count(closed, ("subPopulation", "Men")), Count(fixedMen) });
            Assert.Equal("Young", Data(Visit("getPages", ("linkId", open), ("portfolioItem", "Ages")))[0]["title"]);
            // Ages is a cross-tab, so it has no raw data definition. With no item named, no item
            // is found.
            Assert.Equal("error.cannotCreateRawDataDef", Visit("getInterviews", ("linkId", open), ("portfolioItem", "Ages"))["data"]);
            Assert.Equal("error.cannotFoundPortfolioItem", Visit("getInterviews", ("linkId", open))["data"]);
            // Through a link, the export needs neither survey nor session tokens, and the reply is
            // an Excel workbook.
            var export = Download(Site.Handler, ("action", "exportTo"), ("linkId", fixedMen), ("fileFormat", "excel"));
            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.Type);
        }

        [Fact]
        public void PortfolioAndItemTokensSignInToTheirOwnActions()
        {
            var api = SignIn();
            var (portfolio, xtab, raw) = MakePortfolio(api);
            // getPortfolioToken answers the token itself as the data string, not as JSON.
            var token = (string)Ok(api.Call("getPortfolioToken", ("survey", "1"), ("portfolio", portfolio.ToString())))["data"];
            var items = (object[])Data(Visit("getPortfolioItems", ("portfolioToken", token)));
            Assert.Equal(new object[] { xtab, raw }, Ids(items));
            Assert.Equal("error.unauthorizedQuery", Visit("display", ("portfolioToken", token), ("portfolioItem", xtab.ToString()))["data"]);
            // Each item in the token's listing carries its own token.
            string itemToken = ((dynamic)items[0])["token"];
            // The item token allows display of that item, and a getPortfolio limited to that one
            // item, but not listing the portfolio's items.
            Assert.Equal("Young", Data(Visit("display", ("portfolioItemToken", itemToken), ("format", "json")))["title"]);
            Assert.Equal(new object[] { xtab }, Ids(Data(Visit("getPortfolio", ("portfolioItemToken", itemToken)))["items"]));
            Assert.Equal("error.unauthorizedQuery", Visit("getPortfolioItems", ("portfolioItemToken", itemToken))["data"]);
            // A token with its first character dropped signs nothing in; the answer's token field
            // asks for a login instead.
            Assert.Equal("requireLogin", Visit("getPortfolio", ("portfolioToken", token.Substring(1)))["token"]);
        }

        [Fact]
        public void ExportOfAPortfolioHasASheetPerPageAndListing()
        {
            var api = SignIn();
            var (portfolio, _, _) = MakePortfolio(api);
            // The whole portfolio is exported as Excel. The workbook is a zip with one worksheet
            // part for each page or listing, here the cross-tab and the raw listing.
            var export = Download(Site.Handler, ("action", "exportTo"), ("survey", "1"), ("entity", "portfolio"), ("portfolio", portfolio.ToString()), ("fileFormat", "excel"),
                ("token", api.Token), ("explicitToken", api.ExplicitToken));
            using (var archive = new ZipArchive(new MemoryStream(export.Body)))
                Assert.Equal(2, archive.Entries.Count(e => e.FullName.StartsWith("xl/worksheets/sheet")));
        }

        [Fact]
        public void LinkPageServesTheLayoutOrTheErrorsCode()
        {
            var api = SignIn();
            var (portfolio, _, _) = MakePortfolio(api);
            // The link page is served as HTML with a versioned portfolio.js and no cache-key
            // placeholder left in it.
            var page = Download("Portfolio/index.aspx", ("linkId", Link(api, portfolio)));
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("portfolio.js?v=", Encoding.UTF8.GetString(page.Body));
            Assert.DoesNotContain("[cacheKey]", Encoding.UTF8.GetString(page.Body));
            // No linkId, or an unknown one, gives 400; a link past its expiry gives 410.
            Assert.Equal(HttpStatusCode.BadRequest, Download("Portfolio/index.aspx").Status);
            Assert.Equal(HttpStatusCode.BadRequest, Download("Portfolio/index.aspx", ("linkId", Unique("none"))).Status);
            Assert.Equal(HttpStatusCode.Gone, Download("Portfolio/index.aspx", ("linkId", Link(api, portfolio, ("expireAt", "2020-01-01")))).Status);

            // No action writes layouts: one whose page is missing is made in the database.
            var layout = Unique("Missing");
            Sql("INSERT INTO PortfolioLinksLayouts (Name, PagePath) VALUES (@name, 'missing.html')", layout);
            try
            {
                // A link whose layout points to a page file that is not there gives 404.
                Assert.Equal(HttpStatusCode.NotFound, Download("Portfolio/index.aspx", ("linkId", Link(api, portfolio, ("layout", layout)))).Status);
            }
            finally
            {
                Sql("DELETE FROM PortfolioLinksLayouts WHERE Name = @name", layout);
            }
            // A link whose portfolio is deleted gives 410, like an expired link.
            var deleted = Link(api, portfolio);
            Data(api, "deletePortfolio", ("id", portfolio.ToString()));
            Assert.Equal(HttpStatusCode.Gone, Download("Portfolio/index.aspx", ("linkId", deleted)).Status);
        }
    }
}
