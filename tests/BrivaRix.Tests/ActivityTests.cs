/*
 * Integration tests for the server's activity log, run against a live site through Api sessions
 * signed in as the seed administrator. Each test makes a few calls that are tagged with a fresh
 * marker and then finds its own rows among all logged requests by searching the Request column for
 * that marker. Log queries go through getActivity, getActivityStats and getActivityFilters, whose
 * data is a JSON string of columns and rows. Exports skip Api.Call and post exportTo themselves,
 * because the reply is an .xlsx file rather than JSON. The file is then opened with the Open XML
 * SDK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace BrivaRix.Tests
{
    public class ActivityTests
    {
        /// <summary>
        /// Each test gets its own session, so its Token and ExplicitToken come from a fresh login.
        /// </summary>
        static Api SignedIn()
        {
            var api = new Api();
            api.Login();
            return api;
        }

        /// <summary>getActivity's rows (newest first), keyed by column name.</summary>
        static List<Dictionary<string, object>> Activity(Api api, params string[] fields)
        {
            // With fields ("action", "user.name") the posted value is ["action","user.name"], a
            // JSON array. The server rejects other shapes, as the last assertion of
            // GetActivityAnswersTheRequestedFieldsOrTheDefaultOnes shows. With no fields the
            // parameter is left out and the server picks its default columns.
            var answer = fields.Length == 0 ? api.Call("getActivity")
                : api.Call("getActivity", ("fields", "[\"" + string.Join("\",\"", fields) + "\"]"));
            Assert.Equal(1, answer["success"]);
            // The answer's data is itself a JSON string that holds "columns" and "rows", so it is
            // parsed a second time.
            var data = (Dictionary<string, object>)Api.Parse((string)answer["data"]);
            var columns = ((object[])data["columns"]).Cast<string>().ToArray();
            // Each row is an array in the same order as columns, so the value at index i is keyed
            // by column i.
            return ((object[])data["rows"]).Cast<object[]>()
                .Select(r => columns.Select((c, i) => (c, r[i])).ToDictionary(p => p.c, p => p.Item2)).ToList();
        }

        /// <summary>
        /// Adds the request column so each row can be matched on its logged request text. Single
        /// throws if no row carries the marker, or if more than one does. This is why every marker
        /// is a fresh GUID.
        /// </summary>
        static Dictionary<string, object> Logged(Api api, string marker, params string[] fields) =>
            Activity(api, fields.Concat(new[] { "request" }).ToArray()).Single(r => ((string)r["Request"]).Contains(marker));

        /// <summary>Posts exportTo; answers the reply's headers and body bytes.</summary>
        static (HttpResponseMessage Reply, byte[] Body) Export(Api api, params (string Name, string Value)[] fields)
        {
            // Sends the same token fields as Api.Call, followed by the caller's fields.
            var all = new[] { ("action", "exportTo"), ("token", api.Token), ("explicitToken", api.ExplicitToken) }.Concat(fields);
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                var content = new FormUrlEncodedContent(all.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
                // Blocks on the async calls so the helper can stay synchronous, like the tests.
                var reply = client.PostAsync(Site.BaseUrl + Site.Handler, content).GetAwaiter().GetResult();
                return (reply, reply.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
            }
        }

        /// <summary>
        /// The Content-Disposition file name may arrive quoted, so the quotes are trimmed before it
        /// is compared.
        /// </summary>
        static string FileName(HttpResponseMessage reply) => reply.Content.Headers.ContentDisposition.FileName.Trim('"');

        /// <summary>The workbook's only sheet: its name and its cells' text, row by row.</summary>
        static (string Name, List<string[]> Rows) Sheet(byte[] xlsx)
        {
            // Opened read-only from the reply bytes. Single() makes the test fail if the workbook
            // holds more than one sheet.
            using (var document = SpreadsheetDocument.Open(new MemoryStream(xlsx), false))
            {
                var sheet = document.WorkbookPart.Workbook.Descendants<Sheet>().Single();
                var part = (WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id);
                var rows = part.Worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.InnerText).ToArray()).ToList();
                return (sheet.Name, rows);
            }
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, which is unique enough to pick out
        /// one logged request.
        /// </summary>
        static string Marker() => Guid.NewGuid().ToString("N");

        [Fact]
        public void ActionsAreLoggedWithTheirOutcomeButNotWithTimer()
        {
            var api = SignedIn();
            var ok = Marker();
            var failed = Marker();
            var timed = Marker();
            // One call that succeeds, one with an unknown action, and one sent with timer=1. Each
            // is tagged with its own marker in name.
            api.Call("getSurveySettings", ("survey", "1"), ("id", "42"), ("name", ok));
            api.Call("noSuchAction", ("survey", "1"), ("name", failed));
            api.Call("getUserInfo", ("name", timed), ("timer", "1"));

            // Lower-case dotted field names come back as Pascal-case column keys, for example
            // survey.id as SurveyId and user.guid as UserId.
            var fields = new[] { "id", "action", "errorcode", "responsemeta", "entitytype", "entityid", "survey.id", "user.guid", "webserver.id" };
            var success = Logged(api, ok, fields);
            Assert.Equal(0, success["ErrorCode"]);
            Assert.Equal("", success["ResponseMeta"]);
            Assert.Equal("surveysettings", success["EntityType"]);
            Assert.Equal(42, success["EntityId"]);
            Assert.Equal(1, success["SurveyId"]);
            Assert.Equal("8d0c6a52-5b1e-4f0e-9a51-2f3c1d7e9b01", success["UserId"]);
            // Only checks that a web server id was recorded, not which one.
            Assert.NotEqual(0, success["WebServerId"]);

            var failure = Logged(api, failed, fields);
            Assert.Equal("noSuchAction", failure["Action"]);
            Assert.Equal(-1, failure["ErrorCode"]);
            Assert.Equal("{\"errorMessage\":\"error.undefinedTypeOfQuery\"}", failure["ResponseMeta"]);
            // The timer call must leave no logged row at all, so the whole log is searched rather
            // than using Logged, which would throw.
            Assert.DoesNotContain(Activity(api, "request"), r => ((string)r["Request"]).Contains(timed));
        }

        [Fact]
        public void GetActivityAnswersTheRequestedFieldsOrTheDefaultOnes()
        {
            var api = SignedIn();
            // "user" and "nonsense" name no column and are dropped without error. The remaining
            // columns keep their requested order, and ServerTimeCreation is accepted in its
            // column-name form.
            var rows = Activity(api, "action", "user", "nonsense", "user.name", "ServerTimeCreation");
            Assert.Equal(new[] { "Action", "UserName", "ServerTimeCreation" }, rows[0].Keys);
            Assert.Equal("Administrator", rows[0]["UserName"]);

            // With no fields parameter, these seven columns come back in this order.
            Assert.Equal(new[] { "Id", "ServerTimeCreation", "UserName", "SurveyName", "Action", "ErrorCode", "ElapsedTimeMs" }, Activity(api)[0].Keys);
            // A bare field name that is not a JSON array is refused with this error text.
            Assert.Equal("error.invalidFieldsParam", api.Call("getActivity", ("fields", "id"))["data"]);
        }

        [Fact]
        public void ActivityStatsCountRequestsAndErrorsPerAction()
        {
            var api = SignedIn();
            // A unique unknown action name makes this test's stats row the only one with that
            // name.
            var action = "unknown" + Marker();
            api.Call(action, ("survey", "1"));
            api.Call(action, ("survey", "1"));

            var data = (Dictionary<string, object>)Api.Parse((string)api.Call("getActivityStats")["data"]);
            Assert.Equal(new object[] { "Action", "Count", "Errors", "AverageElapsedTimeMs" }, (object[])data["columns"]);
            // The first column is Action, as checked above, so r[0] picks out this test's row.
            var row = ((object[])data["rows"]).Cast<object[]>().Single(r => (string)r[0] == action);
            // Both calls are counted, and both count as errors because the action is unknown.
            Assert.Equal(2, row[1]);
            Assert.Equal(2, row[2]);
        }

        [Fact]
        public void ActivityFiltersListTheLoggedValues()
        {
            var api = SignedIn();
            var action = "unknown" + Marker();
            api.Call(action, ("survey", "1"));

            var filters = (Dictionary<string, object>)Api.Parse((string)api.Call("getActivityFilters")["data"]);
            Assert.Contains(action, (object[])filters["actions"]);
            // Only one source value is expected in the log.
            Assert.Equal(new object[] { "SyvonixVistaAjax" }, (object[])filters["sources"]);
            Assert.Contains((object[])filters["users"], u => Equals(((Dictionary<string, object>)u)["name"], "Administrator"));
            Assert.Contains((object[])filters["surveys"], s => Equals(((Dictionary<string, object>)s)["id"], 1));
        }

        [Fact]
        public void ActivityExportIsAWorkbookOfTheRequestedFields()
        {
            var api = SignedIn();
            var action = "unknown" + Marker();
            api.Call(action, ("survey", "1"));

            var marker = Marker();
            // The marker in name lets the export request itself be found in the log afterwards.
            var (reply, body) = Export(api, ("entity", "Activity"), ("fileFormat", "excel"), ("name", marker),
                ("fields", "[\"action\",\"errorcode\",\"survey.id\"]"));
            Assert.Equal("activity.xlsx", FileName(reply));
            var sheet = Sheet(body);
            Assert.Equal("Activity", sheet.Name);
            // The first sheet row is the header, with the same Pascal-case names that getActivity
            // gives.
            Assert.Equal(new[] { "Action", "ErrorCode", "SurveyId" }, sheet.Rows[0]);
            // Cells hold text, so the error code -1 and survey id 1 are compared as strings.
            Assert.Contains(sheet.Rows, r => r.SequenceEqual(new[] { action, "-1", "1" }));

            // The export is logged like any other action, and it succeeded.
            var download = Logged(api, marker, "errorcode");
            Assert.Equal(0, download["ErrorCode"]);
        }

        [Fact]
        public void ActivityStatsExportIsAWorkbookNamedFromItsTitle()
        {
            var api = SignedIn();
            // fileFormat is matched without regard to case ("Excel" here, "excel" elsewhere).
            // fileNameFromTitle makes the sheet title the file name.
            var (reply, body) = Export(api, ("entity", "activitystats"), ("fileFormat", "Excel"), ("fileNameFromTitle", "true"));
            Assert.Equal("Activity statistics.xlsx", FileName(reply));
            var sheet = Sheet(body);
            Assert.Equal("Activity statistics", sheet.Name);
            Assert.Equal(new[] { "Action", "Count", "Errors", "AverageElapsedTimeMs" }, sheet.Rows[0]);
            Assert.Contains(sheet.Rows, r => r[0] == "login" && int.Parse(r[1]) > 0);

            // The iris format names the file from the title with no extension added.
            Assert.Equal("Activity statistics", FileName(Export(api, ("entity", "activitystats"), ("fileFormat", "iris"), ("fileNameFromTitle", "true")).Reply));
            // An explicit fileName loses its colon and keeps its own .xls extension.
            Assert.Equal("my report.xls", FileName(Export(api, ("entity", "activity"), ("fileFormat", "iris"), ("fileName", "my report:.xls")).Reply));
        }

        [Fact]
        public void ExportRefusesBadEntityFormatAndFileName()
        {
            var api = SignedIn();
            // Each call is missing or spoils one more parameter in turn: entity, then fileFormat,
            // then the file name's extension.
            Assert.Equal("error.expectedEntityParameter", api.Call("exportTo", ("survey", "1"), ("fileFormat", "excel"))["data"]);
            Assert.Equal("error.invalidEntityParameter", api.Call("exportTo", ("survey", "1"), ("entity", "nothing"))["data"]);
            Assert.Equal("error.expectedFileFormatParameter", api.Call("exportTo", ("entity", "activity"))["data"]);
            Assert.Equal("error.invalidFileFormat", api.Call("exportTo", ("entity", "activity"), ("fileFormat", "csv"))["data"]);
            Assert.Equal("error.invalidFileExtension", api.Call("exportTo", ("entity", "activity"), ("fileFormat", "excel"), ("fileName", "log.csv"))["data"]);
        }

        [Fact]
        public void TransactionAnswersEachItemAndLogsThemUnderItsEvent()
        {
            var api = SignedIn();
            var marker = Marker();
            // Six items: two valid actions, an unknown action, a bare number, an object without an
            // action, and an action with a survey.
            var answer = api.Call("doTransaction", ("name", marker), ("transactions",
                "[{\"action\":\"getUserInfo\"},{\"action\":\"logout\"},{\"action\":\"noSuchAction\"},5,{\"survey\":1}," +
                "{\"action\":\"getSurveySettings\",\"survey\":1}]"));
            Assert.Equal(1, answer["success"]);
            var items = ((object[])answer["data"]).Cast<Dictionary<string, object>>().ToList();
            // A per-item success of 1 or 0 in item order, while the transaction itself succeeds.
            Assert.Equal(new object[] { 1, 1, 0, 0, 0, 1 }, items.Select(i => i["success"]));
            Assert.Equal("error.cannotFoundSurvey", items[2]["data"]);
            Assert.Equal("error.invalidTransactionItem", items[3]["data"]);
            Assert.Equal("error.invalidTransactionItem", items[4]["data"]);
            Assert.Contains("\"captionInTree\"", (string)items[5]["data"]);
            // Item answers are given without the session token.
            Assert.DoesNotContain("token", items[0].Keys);

            var transaction = Logged(api, marker, "id", "action", "errorcode", "responsemeta");
            Assert.Equal("doTransaction", transaction["Action"]);
            // The transaction's own row records 6 sub-queries, with 3 successes and 3 errors.
            Assert.Equal("{\"subQueriesCount\":6,\"successCount\":3,\"errorCount\":3}", transaction["ResponseMeta"]);
            // Items are linked to the transaction through ParentId.
            var children = Activity(api, "parentid", "action", "errorcode").Where(r => Equals(r["ParentId"], transaction["Id"]));
            // Only the four items that named an action are logged, and they come newest first, so
            // in reverse order of sending.
            Assert.Equal(new[] { "getSurveySettings", "noSuchAction", "logout", "getUserInfo" }, children.Select(r => r["Action"]));
            Assert.Equal(new object[] { 0, -1, 0, 0 }, children.Select(r => r["ErrorCode"]));

            // Without transactions, and then with an object instead of an array, the call is
            // refused with these errors.
            Assert.Equal("error.expectedTransactionsParameter", api.Call("doTransaction")["data"]);
            Assert.Equal("error.invalidTransactionParameter", api.Call("doTransaction", ("transactions", "{\"action\":\"getUserInfo\"}"))["data"]);
        }
    }
}
