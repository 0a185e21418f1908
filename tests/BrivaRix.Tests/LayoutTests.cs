/*
 * Drives the web handler over HTTP to check cross-tab settings, tab styles and chart templates.
 * Each is saved, read back, exported or deleted through actions, and refused ids or files come
 * back as error codes in the reply's data. Small helpers cover the repeated steps: signing in,
 * posting a multipart form with an uploaded definition file, unwrapping a successful answer into
 * parsed data, and reading the single entry of an exported zip. Several tests delete what they
 * create in a finally block, so a failed assertion does not leave records behind for later runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>XTab settings, tab styles and chart templates; the seed has the tab style 1
    /// "Classic" and the chart template 1 "Bars", both the administrator's.</summary>
    public class LayoutTests
    {
        /// <summary>
        /// Each call makes a new Api and signs in with the given login, the administrator by
        /// default. A test can therefore hold sessions for several users at once.
        /// </summary>
        static Api SignIn(string login = Api.AdminLogin, string password = Api.AdminPassword)
        {
            var api = new Api();
            api.Login(login, password);
            return api;
        }

        /// <summary>Posts an action as a multipart form, with a file in `definition` when
        /// content is given; answers the reply and its body's bytes.</summary>
        static (HttpResponseMessage Reply, byte[] Body) Send(Api api, string action, string fileName, string content, params (string Name, string Value)[] fields)
        {
            // A new HttpClient is built for each request, so the session travels only in the token
            // and explicitToken form fields, not in cookies.
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                // The four fixed fields come first, with survey always 1, followed by the caller's
                // fields. A caller field with the same name is added as a second part; it does not
                // replace the fixed one.
                foreach (var f in new[] { ("action", action), ("survey", "1"), ("token", api.Token), ("explicitToken", api.ExplicitToken) }.Concat(fields))
                    form.Add(new StringContent(f.Item2), f.Item1);
                // With null content no file part is sent, which is how a test updates a record
                // while keeping its stored definition. fileName is the name the handler sees and
                // checks for its extension.
                if (content != null) form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(content)), "definition", fileName);
                // .Result blocks until the reply and then its body have arrived, which keeps each
                // test synchronous.
                var reply = client.PostAsync(Site.BaseUrl + Site.Handler, form).Result;
                return (reply, reply.Content.ReadAsByteArrayAsync().Result);
            }
        }

        /// <summary>
        /// The body text is wrapped in a Site.Reply, so uploads are parsed by the same Api.Answer
        /// that parses ordinary calls.
        /// </summary>
        static Dictionary<string, object> Answer(Api api, string action, string fileName, string content, params (string, string)[] fields) =>
            Api.Answer(new Site.Reply { Body = Encoding.UTF8.GetString(Send(api, action, fileName, content, fields).Body) });

        /// <summary>
        /// Fails the test, with the reply's data as the message, unless success is 1. On success
        /// the data string is parsed and cast to a dictionary, so the action must answer a JSON
        /// object.
        /// </summary>
        static Dictionary<string, object> Data(Dictionary<string, object> answer)
        {
            Assert.True(1.Equals(answer["success"]), "failed: " + answer["data"]);
            return (Dictionary<string, object>)Api.Parse((string)answer["data"]);
        }

        /// <summary>
        /// Puts survey 1 ahead of the caller's fields, so these calls target the seeded survey
        /// unless a test calls api.Call itself.
        /// </summary>
        static Dictionary<string, object> Data(Api api, string action, params (string, string)[] fields) =>
            Data(api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray()));

        /// <summary>
        /// Same check as Data, but for actions whose data parses to an array of objects; each
        /// element is cast to a dictionary.
        /// </summary>
        static List<Dictionary<string, object>> List(Api api, string action, params (string, string)[] fields)
        {
            var answer = api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray());
            Assert.True(1.Equals(answer["success"]), "failed: " + answer["data"]);
            return ((object[])Api.Parse((string)answer["data"])).Cast<Dictionary<string, object>>().ToList();
        }

        /// <summary>
        /// Returns the data string without checking success. On a refused call it holds an error
        /// code such as error.invalidXTabSettingsId.
        /// </summary>
        static string Error(Api api, string action, params (string, string)[] fields) =>
            (string)api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray())["data"];

        /// <summary>
        /// Walks a dotted path one dictionary at a time: At(options, "totals.row") is
        /// options["totals"]["row"]. A missing key throws KeyNotFoundException, and a step that is
        /// not a dictionary throws InvalidCastException.
        /// </summary>
        static Dictionary<string, object> At(Dictionary<string, object> o, string path) =>
            path.Split('.').Aggregate(o, (d, k) => (Dictionary<string, object>)d[k]);

        /// <summary>exportTo's zip: its file name, and the name and text of its one entry.</summary>
        static (string File, string Entry, string Text) Export(Api api, params (string, string)[] fields)
        {
            // exportTo is posted as a form with no file part, and its body is read as a zip.
            // Single throws unless the zip holds exactly one entry. The file name comes from
            // Content-Disposition with its surrounding quotes trimmed.
            var (reply, body) = Send(api, "exportTo", null, null, fields);
            using (var zip = new ZipArchive(new MemoryStream(body)))
            using (var reader = new StreamReader(zip.Entries.Single().Open()))
                return (reply.Content.Headers.ContentDisposition.FileName.Trim('"'), zip.Entries.Single().Name, reader.ReadToEnd());
        }

        [Fact]
        public void SaveXTabSettingsParsesEachSectionAndKeepsThemOnUpdate()
        {
            var api = SignIn();
            // The definition touches each section: rows with a total given as ["Sum",1], a
            // suppression of 5 and both sorts; columns with total false and an empty suppression;
            // edges; alignment "h"; results; and raw data.
            var definition = "{\"rows\":{\"total\":[\"Sum\",1],\"suppression\":5,\"sort\":\"asc\",\"advancedSort\":{\"calculation\":2,\"responseIndex\":1,\"ascending\":true,\"weighting\":1}}," +
                "\"columns\":{\"total\":false,\"suppression\":\"\",\"breakTable\":true},\"edges\":{\"total\":[0],\"nested\":true}," +
                "\"calculations\":{\"align\":\"h\"},\"results\":{\"topLeftCell\":\"TL\",\"footnote\":3,\"superpose\":true},\"rawData\":{\"displayValue\":\"value\",\"replaceNumericDKBy\":99}}";
            // Calculations mix a bare code, a full object, an unknown code 999, -1 and a string,
            // to check which entries survive the parse.
            var calculations = "[1,{\"code\":2,\"caption\":\"Col\",\"table\":true,\"totalInRows\":3,\"numberFormatting\":{\"digits\":1,\"replaceZeroBy\":[true,\"-\"]}," +
                "\"conditionalFormattings\":[{\"condition\":1,\"values\":[10,20],\"bold\":true}]},{\"code\":999},{\"code\":-1},\"x\"]";
            var saved = Data(api, "saveXTabSettings", ("name", "Parsed"), ("definition", definition), ("calculations", calculations), ("verbose", "1"));
            var id = saved["id"].ToString();
            try
            {
                // A later update with one section keeps what was stored.
                var settings = Data(api, "saveXTabSettings", ("id", id), ("settings", "{\"columns\":{\"total\":\"All\"}}"), ("verbose", "1"));
                var options = (Dictionary<string, object>)settings["mergeOptions"];
                // The rows total from the first save still reads back, so an update that names
                // only columns leaves the rows section as stored.
                Assert.Equal(new object[] { "Sum", true, true }, new[] { "caption", "visible", "showAtBeginning" }.Select(k => At(options, "totals.row")[k]));
                // The columns section took the update: its total string "All" becomes the caption,
                // with visible and showAtBeginning false.
                Assert.Equal(new object[] { "All", false, false }, new[] { "caption", "visible", "showAtBeginning" }.Select(k => At(options, "totals.column")[k]));
                Assert.Equal(false, At(options, "totals.edge")["visible"]);
                // Suppression 5 turns the row threshold on at 5, while the empty column
                // suppression leaves the column threshold off.
                Assert.Equal(new object[] { true, 5, false }, new[] { At(options, "suppressions.row")["activate"], At(options, "suppressions.row")["thresholdValue"], At(options, "suppressions.column")["activate"] });
                Assert.Equal(2, At(options, "sortings")["row"]);
                // The advanced sort keeps calculation, response index and ascending at top level,
                // and the weighting appears as weightingId under properties.
                Assert.Equal(new object[] { 2, 1, true, 1 }, new[] { "calculationCode", "responseIndex", "ascending" }.Select(k => At(options, "advancedSorts.row")[k])
                    .Concat(new[] { At(options, "advancedSorts.row.properties")["weightingId"] }));
                // Break options gather values from several sections: breakTable from columns,
                // nested from edges, align "h" as calculationAlignment 2, and superpose from
                // results.
                Assert.Equal(new object[] { true, true, 2, true }, new[] { "onePagePerQuestionInColumn", "nestEdges", "calculationAlignment", "groupSuperposableQuestionInRows" }.Select(k => At(options, "breaks")[k]));
                // The footnote, sent as the number 3, reads back as an empty string. The raw-data
                // value 99 reads back as the text "99".
                Assert.Equal(new object[] { "TL", "" }, new[] { At(options, "headers")["topLeft"], At(options, "headers")["footnote"] });
                Assert.Equal(new object[] { 1, "99" }, new[] { At(options, "rawData")["displayValue"], At(options, "rawData")["replaceNumericDKBy"] });

                // Unknown codes, -1 and non-numeric entries are dropped; an object's options are kept.
                var calcs = ((object[])settings["calculations"]).Cast<Dictionary<string, object>>().ToList();
                // Of the five entries only code 1 and the object with code 2 remain. Code 1 is
                // named Count, and the object keeps its caption Col as its name.
                Assert.Equal(new object[] { 1, 2 }, calcs.Select(c => c["code"]));
                Assert.Equal(new object[] { "Count", "Col" }, calcs.Select(c => c["name"]));
                var sub = ((object[])calcs[1]["subCalculations"]).Cast<Dictionary<string, object>>().Select(s => s["calculationCode"]);
                // The Col calculation lists sub-calculation codes 2, 3 and 2. Its replaceZeroBy
                // pair [true,"-"] reads back as the string "-" alone.
                Assert.Equal(new object[] { 2, 3, 2 }, sub);
                Assert.Equal(new object[] { 1, "-" }, new[] { At(calcs[1], "numberFormatting")["digits"], At(calcs[1], "numberFormatting")["replaceZeroBy"] });
                // The conditional formatting's bold flag is read back under formatting as isBold.
                Assert.Equal(true, At((Dictionary<string, object>)((object[])calcs[1]["conditionalFormattings"])[0], "formatting")["isBold"]);
            }
            finally
            {
                // Deleting in finally keeps the record from outliving a failed assertion above.
                api.Call("deleteXTabSettings", ("survey", "1"), ("id", id));
            }
        }

        [Fact]
        public void SaveXTabSettingsRefusesBadIdsDefinitionsAndUsersWithoutTheRight()
        {
            var api = SignIn();
            // Each refusal has its own code: a non-numeric id, an unknown id, a definition that is
            // a JSON array instead of an object, and a user without the right even to list
            // settings.
            Assert.Equal("error.invalidXTabSettingsId", Error(api, "saveXTabSettings", ("id", "abc")));
            Assert.Equal("error.cannotFoundSpecifyXTabSettings", Error(api, "saveXTabSettings", ("id", "99999")));
            Assert.Equal("error.invalidXTabSettingsDefinition", Error(api, "saveXTabSettings", ("definition", "[1]")));
            Assert.Equal("error.unauthorizedQuery", Error(SignIn("member", "Member#2026"), "getXTabSettings"));
        }

        [Fact]
        public void GetXTabSettingsListsThoseOfTheSurveyAndThoseOfEverySurvey()
        {
            var api = SignIn();
            // Three settings are made: one for survey 1, one saved with currentSurveyOnly false,
            // and one saved from survey 4. Survey 1's list must leave out the last one.
            var ofSurvey = Data(api, "saveXTabSettings", ("name", "Of survey 1"))["id"];
            var ofAll = Data(api, "saveXTabSettings", ("name", "Of all"), ("currentSurveyOnly", "false"))["id"];
            var ofOther = Data(api.Call("saveXTabSettings", ("survey", "4"), ("name", "Of survey 4"), ("currentSurveyOnly", "true")))["id"];
            try
            {
                var listed = List(api, "getXTabSettings");
                // Only the three ids made here are compared, sorted by id, so settings left by
                // other tests do not matter.
                Assert.Equal(new[] { ofSurvey, ofAll }, listed.Select(s => s["id"]).Where(i => new[] { ofSurvey, ofAll, ofOther }.Contains(i)).OrderBy(i => (int)i));
                // Settings stored for every survey carry survey id 0.
                Assert.Equal(0, listed.Single(s => s["id"].Equals(ofAll))["surveyId"]);
                // Without verbose the list omits mergeOptions; with verbose 1 the full settings
                // come back, calculations included.
                Assert.DoesNotContain("mergeOptions", listed[0].Keys);
                // Fresh settings carry the default calculations: count and column percentage.
                var verbose = List(api, "getXTabSettings", ("verbose", "1")).Single(s => s["id"].Equals(ofSurvey));
                Assert.Equal(new object[] { 1, 2 }, ((object[])verbose["calculations"]).Cast<Dictionary<string, object>>().Select(c => c["code"]));
            }
            finally
            {
                foreach (var id in new[] { ofSurvey, ofAll, ofOther })
                    api.Call("deleteXTabSettings", ("survey", "1"), ("id", id.ToString()));
            }
        }

        [Fact]
        public void DeleteXTabSettingsMarksThemDeleted()
        {
            var api = SignIn();
            var id = Data(api, "saveXTabSettings", ("name", "Doomed"))["id"].ToString();
            // The reply flags the record as deleted. Afterwards it is absent from the list and
            // cannot be chosen as the survey's settings.
            Assert.Equal(true, Data(api, "deleteXTabSettings", ("id", id))["isDeleted"]);
            Assert.DoesNotContain(List(api, "getXTabSettings"), s => s["id"].ToString() == id);
            Assert.Equal("error.cannotFoundSpecifyXTabSettings", Error(api, "saveSurveySettings", ("settings", id)));
            // With no id at all the delete is refused with error.cannotDelete.
            Assert.Equal("error.cannotDelete", Error(api, "deleteXTabSettings"));
        }

        [Fact]
        public void SaveTabStyleCompilesItsLessUnderItsRootClass()
        {
            var api = SignIn();
            // The LESS source covers the features the compiler must handle: a block comment,
            // variables, a line comment, nesting, a comma selector list, '&' with @main redefined
            // in its scope, and a declaration outside any rule.
            var less = "/* blue */ @main: #369; @pad: 4px;\ncolor: @main;\ntable { border: 0; // none\n  td, th { padding: @pad; }\n  &.wide { @main: red; color: @main; } }\n.total { .label { font-weight: bold } }";
            var saved = Data(Answer(api, "saveTabStyle", "blue.less", less, ("name", "Blue")));
            var id = saved["id"].ToString();
            try
            {
                // Every compiled rule is prefixed with the style's root class, so the style
                // applies only under that class.
                var root = "." + saved["rootClassName"];
                // Trace: the top-level color: @main becomes a rule on the root class itself. The
                // td, th pair inside table expands to two full selectors. &.wide joins .wide to
                // table with no space and uses red, its local value of @main.
                Assert.Equal(new[] {
                    root + " { color: #369; }",
                    root + " table { border: 0; }",
                    root + " table td, " + root + " table th { padding: 4px; }",
                    root + " table.wide { color: red; }",
                    root + " .total .label { font-weight: bold; }" },
                    Export(api, ("entity", "tabstyle"), ("id", id), ("fileFormat", "css")).Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                // Exporting by name, without fileFormat, returns the LESS source unchanged, named
                // after the style. The entity is accepted as both tabstyle and tabStyle.
                Assert.Equal(("Blue.zip", "Blue.less", less), Export(api, ("entity", "tabStyle"), ("name", "Blue")));

                // Without a file the definition stays; only .less and .css files are taken.
                Assert.Equal(less, Data(Answer(api, "saveTabStyle", null, null, ("id", id), ("name", "Navy"), ("verbose", "1")))["definition"]);
                // The extension check is case-sensitive, so .LESS is refused even though .less is
                // taken.
                Assert.Equal("error.invalidFileExtension", Answer(api, "saveTabStyle", "blue.LESS", less, ("id", id))["data"]);
                Assert.Equal("error.cannotFoundSpecifyTabStyle", Answer(api, "saveTabStyle", null, null, ("id", "99999"))["data"]);
            }
            finally
            {
                api.Call("deleteTabStyle", ("survey", "1"), ("id", id));
            }
        }

        [Fact]
        public void GetTabStylesListsTheUsersStylesAndDeleteHidesThem()
        {
            var api = SignIn();
            // A .css file is accepted as a tab style too.
            var id = Data(Answer(api, "saveTabStyle", "plain.css", "td { color: red; }", ("name", "Plain")))["id"];
            // Only the seeded Classic style and the new one are picked out, and they are expected
            // in that order.
            Assert.Equal(new object[] { "Classic", "Plain" }, List(api, "getTabStyles").Where(s => new object[] { 1, id }.Contains(s["id"])).Select(s => s["name"]));
            Assert.Equal(true, Data(api, "deleteTabStyle", ("id", id.ToString()))["isDeleted"]);
            Assert.DoesNotContain(List(api, "getTabStyles"), s => s["id"].Equals(id));
            // With no id, deleteTabStyle answers with its not-found code, whereas
            // deleteXTabSettings answers error.cannotDelete.
            Assert.Equal("error.cannotFoundSpecifyTabStyle", Error(api, "deleteTabStyle"));
            Assert.Equal("error.unauthorizedQuery", Error(SignIn("reader", "Reader#2026"), "getTabStyles"));
        }

        [Fact]
        public void SaveChartTemplateStoresTheUploadedJsonUglified()
        {
            var api = SignIn();
            // The uploaded JSON is indented over several lines. With verbose 1 the stored
            // definition comes back as a parsed object.
            var saved = Data(Answer(api, "saveChartTemplate", "line.json", "{\n  \"type\": \"line\",\n  \"options\": { \"responsive\": true }\n}", ("name", "Line"), ("verbose", "1")));
            var id = saved["id"].ToString();
            try
            {
                Assert.Equal("line", At(saved, "definition")["type"]);
                // The export holds the same JSON with all whitespace outside strings removed. The
                // entity name charttemplate is matched as well.
                Assert.Equal(("Line.zip", "Line.json", "{\"type\":\"line\",\"options\":{\"responsive\":true}}"), Export(api, ("entity", "charttemplate"), ("id", id)));
                // A .txt file is refused, even when updating an existing template.
                Assert.Equal("error.invalidFileExtension", Answer(api, "saveChartTemplate", "line.txt", "{}", ("id", id))["data"]);
                Assert.Contains(List(api, "getChartTemplates"), t => t["id"].ToString() == id && t["name"].Equals("Line"));
            }
            finally
            {
                api.Call("deleteChartTemplate", ("id", id));
            }
        }

        [Fact]
        public void DeleteChartTemplateIsRefusedOnceDeleted()
        {
            var api = SignIn();
            var id = Data(Answer(api, "saveChartTemplate", "bar.json", "{}", ("name", "Gone")))["id"].ToString();
            Assert.Equal(true, Data(api, "deleteChartTemplate", ("id", id))["isDeleted"]);
            Assert.DoesNotContain(List(api, "getChartTemplates"), t => t["id"].ToString() == id);
            // Once deleted, the template can be neither deleted again, updated, nor chosen as the
            // survey chart; each attempt gives a not-found code.
            Assert.Equal("error.cannotFoundSpecifyChartTemplate", Error(api, "deleteChartTemplate", ("id", id)));
            Assert.Equal("error.cannotFoundSpecifyChartTemplate", Error(api, "saveChartTemplate", ("id", id)));
            Assert.Equal("error.cannotFoundSpecifyChart", Error(api, "saveSurveySettings", ("chart", id)));
        }

        [Fact]
        public void SaveSurveySettingsTakesTabStyleChartAndXTabSettings()
        {
            // The viewer signs in with the default password argument. Its settings record is
            // created from a separate administrator session.
            var api = SignIn("viewer");
            var settings = Data(SignIn(), "saveXTabSettings", ("name", "For viewer"))["id"].ToString();
            try
            {
                // Tab style, chart and settings are given by name and stored as ids. The seeded
                // Classic and Bars are both id 1.
                var saved = Data(api, "saveSurveySettings", ("tabStyle", "Classic"), ("chart", "Bars"), ("settings", "For viewer"));
                Assert.Equal(new object[] { 1, 1, int.Parse(settings) }, new[] { saved["tabStyle"], saved["chart"], saved["settings"] });
                // A chart of 0 is accepted and stored as 0, instead of being looked up as a
                // template name.
                Assert.Equal(0, Data(api, "saveSurveySettings", ("chart", "0"))["chart"]);
                Assert.Equal("error.cannotFoundSpecifyTabStyle", Error(api, "saveSurveySettings", ("tabStyle", "No style")));
                Assert.Equal("error.cannotFoundSpecifyChart", Error(api, "saveSurveySettings", ("chart", "No chart")));
            }
            finally
            {
                SignIn().Call("deleteXTabSettings", ("survey", "1"), ("id", settings));
            }
        }
    }
}
