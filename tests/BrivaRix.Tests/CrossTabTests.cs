/*
 * Integration tests for the cross-tab, calculation and raw-data actions on the seed's survey 1,
 * each run through a freshly signed-in Api session. Helpers add survey=1 to every call and assert
 * success. They then parse the answer's data, which is a JSON string, and read the first table's
 * rows by caption and calculation. The expected numbers come from the seed counts in the class
 * summary. Tests that create settings, chart templates, calculated questions or sub-populations
 * delete them again. Exports post exportTo directly and read every sheet of the returned workbook.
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
    /// <summary>Cross-tabs, calculations and raw data on the seed's survey 1: 30 interviews (GENDER 20
    /// male and 10 female; AGE 7, 7, 8 and 8; SATISFACTION 0-10; WEIGHT 1.25, 1 or 0.75), 15 per wave.</summary>
    public class CrossTabTests
    {
        /// <summary>
        /// A new session per test, signed in with Api's default administrator login.
        /// </summary>
        static Api SignIn()
        {
            var api = new Api();
            api.Login();
            return api;
        }

        /// <summary>
        /// Prepends survey=1 to the fields. On failure the assertion message carries the action and
        /// the answer's data, which holds the error text.
        /// </summary>
        static Dictionary<string, object> Ok(Api api, string action, params (string, string)[] fields)
        {
            var answer = api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray());
            Assert.True(1.Equals(answer["success"]), action + ": " + answer["data"]);
            return answer;
        }

        /// <summary>
        /// Returns the data field unchecked, for calls expected to fail with an error code string.
        /// </summary>
        static string Error(Api api, string action, params (string, string)[] fields) =>
            (string)api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray())["data"];

        /// <summary>
        /// The data field is a JSON string that must be parsed again.
        /// </summary>
        static object Data(Dictionary<string, object> answer) => Api.Parse((string)answer["data"]);

        static List<Dictionary<string, object>> List(object list) => ((object[])list).Cast<Dictionary<string, object>>().ToList();

        static List<string> Strings(IEnumerable<Dictionary<string, object>> list, string key) => list.Select(d => Convert.ToString(d[key])).ToList();

        /// <summary>The page that display gives in JSON.</summary>
        static Dictionary<string, object> Page(Api api, params (string, string)[] fields) =>
            (Dictionary<string, object>)Data(Ok(api, "display", new[] { ("format", "json") }.Concat(fields).ToArray()));

        /// <summary>
        /// Only the first table of the page is read.
        /// </summary>
        static List<Dictionary<string, object>> Rows(Dictionary<string, object> page) => List(List(page["tables"])[0]["rows"]);

        /// <summary>The values of a row of the page's first table, by caption and calculation (null as NaN).</summary>
        static double[] Row(Dictionary<string, object> page, string caption, string calculation = "Count") =>
            ((object[])Rows(page).Single(r => (string)r["caption"] == caption && (string)r["calculation"] == calculation)["values"])
                .Select(v => v == null ? double.NaN : Math.Round(Convert.ToDouble(v), 2)).ToArray();

        [Fact]
        public void DisplayCountsRowResponsesByColumnResponsesWithTotalsAndPercentages()
        {
            // Calculations 1 to 4 are Count, Column %, Row % and Total %, and each appears as a
            // separate row per AGE response.
            var page = Page(SignIn(), ("rows", "AGE"), ("columns", "GENDER"), ("calculations", "[1,2,3,4]"));
            Assert.Equal("AGE x GENDER", page["title"]);
            Assert.Equal(new[] { "Male", "Female", "Total" }, Strings(List(List(page["tables"])[0]["columns"]), "caption"));
            Assert.Equal(new[] { "18-24", "25-34", "35-49", "50 and over", "Total" }, Strings(Rows(page), "caption").Distinct());
            // GENDER totals from the seed: 20 male, 10 female, 30 in all.
            Assert.Equal(new[] { 20.0, 10, 30 }, Row(page, "Total"));
            Assert.Equal(new[] { 5.0, 2, 7 }, Row(page, "18-24"));
            // Column % divides by the column total: 5/20=25, 2/10=20 and 7/30=23.33 after Row
            // rounds to two places.
            Assert.Equal(new[] { 25, 20, 23.33 }, Row(page, "18-24", "Column %"));
            // Row % divides by the row total of 7: 5/7=71.43 and 2/7=28.57.
            Assert.Equal(new[] { 71.43, 28.57, 100 }, Row(page, "18-24", "Row %"));
            // Total % divides by all 30 interviews: 5/30=16.67 and 2/30=6.67.
            Assert.Equal(new[] { 16.67, 6.67, 23.33 }, Row(page, "18-24", "Total %"));
        }

        [Fact]
        public void DisplayInHtmlWritesTheTableWithItsNumberFormatsAndTheStylesheet()
        {
            // Without format=json, display answers an HTML table in data and a stylesheet object
            // beside it.
            var answer = Ok(SignIn(), "display", ("rows", "GENDER"), ("title", "By gender"));
            var html = (string)answer["data"];
            Assert.StartsWith("<table", html);
            Assert.Contains("<caption>By gender</caption>", html);
            Assert.Contains("<th>Male</th><th>Count</th><td>20</td>", html);
            // The default calculations include Column %, and 20 of 30 is 66.67.
            Assert.Contains("<th>Male</th><th>Column %</th><td>66.67</td>", html);
            Assert.True(((Dictionary<string, object>)answer["stylesheet"]).ContainsKey("root"));
        }

        [Fact]
        public void DisplayTakesATabStyleAndDrawsChartsWithAChartTemplate()
        {
            var api = SignIn();
            // Naming the Classic tab style adds its class to the table, and its rules are added to
            // the stylesheet definition.
            var styled = Ok(api, "display", ("rows", "GENDER"), ("tabStyle", "Classic"));
            Assert.StartsWith("<table class=\"sv-tabstyle-1\">", (string)styled["data"]);
            Assert.Contains(".sv-tabstyle-1 td", (string)((Dictionary<string, object>)styled["stylesheet"])["definition"]);
            // In JSON, a chart's labels pair a row caption with its calculation, and each column
            // becomes a dataset.
            var chart = List(Page(api, ("rows", "AGE"), ("columns", "GENDER"), ("chart", "Bars"))["charts"])[0];
            Assert.Equal("18-24 - Count", ((object[])chart["labels"])[0]);
            Assert.Equal(new[] { "Male", "Female", "Total" }, Strings(List(chart["datasets"]), "label"));
            // In HTML, a chart chosen by number answers a canvas element plus the chart's
            // settings.
            var html = Ok(api, "display", ("rows", "AGE"), ("columns", "GENDER"), ("chart", "1"));
            Assert.StartsWith("<canvas", (string)html["data"]);
            Assert.Equal("bar", ((Dictionary<string, object>)html["chart"])["type"]);
            // A template saved with no file draws with no options of its own.
            var id = ((Dictionary<string, object>)Api.Parse((string)Ok(api, "saveChartTemplate", ("name", "No file"))["data"]))["id"].ToString();
            // An empty chart object is the evidence that no options were drawn from the template.
            Assert.Empty((Dictionary<string, object>)Ok(api, "display", ("rows", "AGE"), ("chart", id))["chart"]);
            api.Call("deleteChartTemplate", ("id", id));
        }

        [Fact]
        public void DisplayTakesStoredSettingsForEverySurveyByIdOrName()
        {
            var api = SignIn();
            var name = "One page " + Guid.NewGuid().ToString("N");
            // currentSurveyOnly=false stores the settings for use with any survey. The definition
            // asks for one page, and calculation 3 is Row %.
            var id = ((Dictionary<string, object>)Data(Ok(api, "saveXTabSettings", ("name", name), ("currentSurveyOnly", "false"), ("definition", "{\"results\":{\"singlePage\":true}}"), ("calculations", "[3]"))))["id"].ToString();
            try
            {
                // Refers to the settings by name: with singlePage the GENDER edge gives one page
                // instead of three.
                Assert.Single(List(Data(Ok(api, "getPages", ("rows", "AGE"), ("edges", "GENDER"), ("settings", name)))));
                // Refers to the settings by id: only Row % rows come back.
                Assert.Equal(new[] { "Row %" }, Strings(Rows(Page(api, ("rows", "AGE"), ("columns", "GENDER"), ("settings", id))), "calculation").Distinct());
            }
            finally
            {
                // Runs even when an assertion fails, so the stored settings do not leak into other
                // tests.
                api.Call("deleteXTabSettings", ("survey", "1"), ("id", id));
            }
        }

        [Fact]
        public void EdgesGiveAPagePerResponseAndThePageIndexPicksOne()
        {
            var api = SignIn();
            // Each GENDER response becomes a page on the edge, plus a Total page.
            var pages = List(Data(Ok(api, "getPages", ("rows", "AGE"), ("edges", "GENDER"))));
            Assert.Equal(new[] { "AGE - Male", "AGE - Female", "AGE - Total" }, Strings(pages, "title"));
            // pageIndex is zero-based: index 1 is the Female page, whose total is the seed's 10
            // women.
            Assert.Equal(new[] { 10.0 }, Row(Page(api, ("rows", "AGE"), ("edges", "GENDER"), ("pageIndex", "1")), "Total"));
            // Past the last page, display gives the first.
            Assert.Equal("AGE - Male", Page(api, ("rows", "AGE"), ("edges", "GENDER"), ("pageIndex", "7"))["title"]);
        }

        [Fact]
        public void SettingsSentAsAnObjectBreakOrGatherThePages()
        {
            var api = SignIn();
            // Settings may be sent as a JSON object instead of an id or name. singlePage also
            // comes back as a flag beside data.
            var single = Ok(api, "getPages", ("rows", "AGE"), ("edges", "GENDER"), ("settings", "{\"results\":{\"singlePage\":true}}"));
            Assert.Single(List(Data(single)));
            Assert.Equal(true, single["singlePage"]);
            // breakTable splits the two row questions joined by | into one page each.
            var broken = List(Data(Ok(api, "getPages", ("rows", "AGE|SATISFACTION"), ("columns", "GENDER"), ("settings", "{\"rows\":{\"breakTable\":true}}"))));
            Assert.Equal(new[] { "AGE x GENDER", "SATISFACTION x GENDER" }, Strings(broken, "title"));
        }

        [Fact]
        public void SettingsSuppressSortAndHideTotals()
        {
            var api = SignIn();
            // AGE counts are 7, 7, 8 and 8. Sorting descending puts the two 8s first, and the tied
            // responses keep their original order. total:false drops the Total row.
            var sorted = Page(api, ("rows", "AGE"), ("calculations", "[1]"), ("settings", "{\"rows\":{\"sort\":\"desc\",\"total\":false}}"));
            Assert.Equal(new[] { "35-49", "50 and over", "18-24", "25-34" }, Strings(Rows(sorted), "caption"));
            // With suppression 8, the responses counted 7 are hidden and those counted 8 stay.
            var suppressed = Page(api, ("rows", "AGE"), ("calculations", "[1]"), ("settings", "{\"rows\":{\"suppression\":8,\"total\":false}}"));
            Assert.Equal(new[] { "35-49", "50 and over" }, Strings(Rows(suppressed), "caption"));
        }

        [Fact]
        public void WavesAndWeightingChooseAndWeighTheInterviews()
        {
            var api = SignIn();
            // Choosing Wave 2 keeps its 15 interviews.
            Assert.Equal(new[] { 15.0 }, Row(Page(api, ("rows", "GENDER"), ("calculations", "1"), ("waves", "Wave 2")), "Total"));
            // Weighting turns the 20 men into a weighted count of 22.5.
            Assert.Equal(new[] { 22.5 }, Row(Page(api, ("rows", "GENDER"), ("calculations", "1"), ("weighting", "Interview weight")), "Male"));
            // A weighting of -1 gives the unweighted count of 20.
            Assert.Equal(new[] { 20.0 }, Row(Page(api, ("rows", "GENDER"), ("calculations", "1"), ("weighting", "-1")), "Male"));
        }

        [Fact]
        public void TotalCalculationsGiveTheStatisticsOfANumericQuestionPerColumn()
        {
            // Calculations 5 to 11 are per-column statistics of the numeric SATISFACTION question,
            // each shown as a row captioned with its own name.
            var page = Page(SignIn(), ("rows", "SATISFACTION"), ("columns", "GENDER"), ("calculations", "[5,6,7,8,9,10,11]"));
            Assert.Equal(new[] { 20.0, 10, 30 }, Row(page, "Total count", "Total count"));
            Assert.Equal(new[] { 100.0, 100, 100 }, Row(page, "Total column %", "Total column %"));
            // Mean is Sum over Total count: 98/20=4.9, 55/10=5.5 and 153/30=5.1.
            Assert.Equal(new[] { 4.9, 5.5, 5.1 }, Row(page, "Mean", "Mean"));
            Assert.Equal(3.13, Row(page, "Standard deviation", "Standard deviation")[2]);
            Assert.Equal(new[] { 0.0, 1, 0 }, Row(page, "Minimum", "Minimum"));
            Assert.Equal(new[] { 10.0, 10, 10 }, Row(page, "Maximum", "Maximum"));
            Assert.Equal(new[] { 98.0, 55, 153 }, Row(page, "Sum", "Sum"));
        }

        [Fact]
        public void RowsTakeTheRequestsResponsesGroupsAndTotalResponse()
        {
            // The AGE row keeps response 1 alone and groups responses 2 to 4 as "25+". It adds a
            // total response of all ages placed last.
            var rows = "[{\"shortcut\":\"AGE\",\"responses\":[\"1\",{\"caption\":\"25+\",\"responses\":[\"2\",\"3\",\"4\"]}]," +
                "\"totalResponse\":{\"groupAll\":true,\"caption\":\"All ages\",\"position\":\"last\"}}]";
            var page = Page(SignIn(), ("rows", rows), ("calculations", "[1]"), ("settings", "{\"rows\":{\"total\":false}}"));
            Assert.Equal(new[] { "18-24", "25+", "All ages" }, Strings(Rows(page), "caption"));
            // 25+ sums the counts of responses 2 to 4: 7+8+8=23.
            Assert.Equal(new[] { 23.0 }, Row(page, "25+"));
            // This total is the request's own total response. The default Total row is turned off
            // by settings.
            Assert.Equal(new[] { 30.0 }, Row(page, "All ages"));
        }

        [Fact]
        public void ACalculatedQuestionCountsItsResponsesByTheirScriptsAndGivesTheirSubPopulations()
        {
            var api = SignIn();
            // Builds SATBAND with two responses, each defined by a script on SATISFACTION.
            var id = ((Dictionary<string, object>)Data(Ok(api, "saveCalculatedQuestion", ("shortcut", "SATBAND"),
                ("responses", "[{\"name\":\"Low\",\"script\":\"^SATISFACTION^ < 4\"},{\"name\":\"High\",\"script\":\"^SATISFACTION^ >= 7\"}]"))))["id"];
            var page = Page(api, ("rows", "SATBAND"), ("columns", "GENDER"));
            // Low then High, each with male, female and total counts: 8, 3, 11 and 7, 4, 11.
            Assert.Equal(new[] { 8.0, 3, 11, 7, 4, 11 }, Row(page, "Low").Concat(Row(page, "High")));
            // With useDefinition a sub-population takes its response's script, else a script naming the response.
            foreach (var useDefinition in new[] { "true", "false" })
            {
                // One sub-population is created per SATBAND response, and its id is read from each
                // entry of the success list.
                var made = List(((Dictionary<string, object>)Data(Ok(api, "saveSubPopulation", ("question", "SATBAND"), ("useDefinition", useDefinition))))["success"])
                    .Select(m => ((Dictionary<string, object>)m["subPopulation"])["id"].ToString()).ToList();
                // Filtering the GENDER columns by each sub-population in turn must reproduce the
                // Low and High counts above.
                Assert.Equal(new[] { 8.0, 3, 11, 7, 4, 11 }, made.SelectMany(s => Row(Page(api, ("columns", "GENDER"), ("subPopulation", s)), "Total")));
                made.ForEach(s => Ok(api, "deleteSubPopulation", ("id", s)));
            }
            // Deleting the question last means it still exists while its sub-populations are
            // deleted.
            Ok(api, "deleteCalculatedQuestion", ("id", id.ToString()));
        }

        [Fact]
        public void CalculationObjectsChooseTheirTotalCodesAndWhereTheyShow()
        {
            // Code 1 (Count) uses total code 5 in rows and is not shown in the columns. Code 2 is
            // hidden.
            var calculations = "[{\"code\":1,\"totalInRows\":5,\"displayInColumns\":false,\"table\":true},{\"code\":2,\"hidden\":true,\"table\":false}]";
            var page = Page(SignIn(), ("rows", "AGE"), ("columns", "GENDER"), ("calculations", calculations));
            // Only Count rows remain, since code 2 is hidden.
            Assert.Equal(new[] { "Count" }, Strings(Rows(page), "calculation").Distinct());
            Assert.Equal(new[] { 20.0, 10, 30 }, Row(page, "Total"));
            // displayInColumns false leaves the 18-24 row's Total column empty, which Row reads as
            // NaN. The Total row still shows 30.
            Assert.Equal(new[] { 5.0, 2, double.NaN }, Row(page, "18-24"));
        }

        [Fact]
        public void DisplayIsTheDefaultActionEvenWithAChartThatIsNotFound()
        {
            var api = SignIn();
            // No action is posted, and display runs anyway. The unknown chart name does not stop
            // the table being written.
            var answer = Api.Answer(api.Post(("token", api.Token), ("explicitToken", api.ExplicitToken), ("survey", "1"), ("rows", "GENDER"), ("chart", "No such chart")));
            Assert.Equal(1, answer["success"]);
            Assert.Contains("<td>20</td>", (string)answer["data"]);
        }

        [Fact]
        public void GetCalculationsListsTheDefaultOrAStandardCollection()
        {
            var api = SignIn();
            var defaults = List(Data(Ok(api, "getCalculations")));
            // By default, codes 1 and 2 are marked as selected.
            Assert.Equal(new[] { "1", "2" }, Strings(defaults.Where(c => (bool)c["isSelected"]), "code"));
            // toBuild=total gives the seven statistics, and toBuild=sort gives the four
            // count-based calculations.
            Assert.Equal(new[] { "5", "6", "7", "8", "9", "10", "11" }, Strings(List(Data(Ok(api, "getCalculations", ("toBuild", "total")))), "code"));
            Assert.Equal(new[] { "1", "2", "3", "4" }, Strings(List(Data(Ok(api, "getCalculations", ("toBuild", "sort")))), "code"));
            // A custom build gives different collections for the cross and flat dimensions. Code
            // 20 is offered only for cross.
            Assert.Equal(new[] { "1", "2", "3", "4", "20" }, Strings(List(Data(Ok(api, "getCalculations", ("toBuild", "custom"), ("dimension", "cross")))), "code"));
            Assert.Equal(new[] { "5", "6", "7", "8", "9", "10", "11" }, Strings(List(Data(Ok(api, "getCalculations", ("toBuild", "custom"), ("dimension", "flat")))), "code"));
        }

        [Fact]
        public void GetCalculationsWithoutASurveyGivesThoseOfSettingsOfTheUsersLastSurvey()
        {
            var api = SignIn();
            // Saved without a survey parameter.
            var id = ((Dictionary<string, object>)Data(Ok(api, "saveXTabSettings", ("calculations", "[3]"))))["id"].ToString();
            // Also called without a survey, so the calculations come from the stored settings:
            // only code 3.
            var answer = api.Call("getCalculations", ("settings", id));
            // Deleted before the assertion so the settings are removed even if the check fails.
            api.Call("deleteXTabSettings", ("survey", "1"), ("id", id));
            Assert.Equal(new[] { "3" }, Strings(List(Data(answer)), "code"));
        }

        [Fact]
        public void ValidateCalculationChecksItsParameters()
        {
            var api = SignIn();
            // Parameters are checked in this order: calculations present, index present, index
            // numeric, index in range, codes known, then the calculation's script.
            Assert.Equal("error.expectedCalculationsParam", Error(api, "validateCalculation", ("index", "0")));
            Assert.Equal("error.expectedIndexParam", Error(api, "validateCalculation", ("calculations", "[1]")));
            Assert.Equal("error.invalidIndexParam", Error(api, "validateCalculation", ("calculations", "[1]"), ("index", "x")));
            // Two calculations allow index 0 or 1, so 2 is out of range.
            Assert.Equal("error.invalidIndexParam", Error(api, "validateCalculation", ("calculations", "[1,2]"), ("index", "2")));
            Assert.Equal("error.invalidCalculationsParam", Error(api, "validateCalculation", ("calculations", "[999]"), ("index", "0")));
            // Index 1 is code 2, which has no script.
            Assert.Equal("error.scriptEmpty", Error(api, "validateCalculation", ("calculations", "[1,2]"), ("index", "1")));
        }

        [Fact]
        public void GetInterviewsListsAPageOfAnswersAsTextOrHtml()
        {
            var api = SignIn();
            // 30 interviews at 3 per page give 10 pages. pageIndex 1 is the second page, holding
            // interviews 4 to 6.
            var text = (Dictionary<string, object>)Data(Ok(api, "getInterviews", ("questions", "GENDER|PRODUCTS|SATISFACTION|COMMENT"), ("maxPerPage", "3"), ("pageIndex", "1")));
            Assert.Equal(new object[] { 30, 10 }, new[] { text["interviewCount"], text["pageCount"] });
            // The third interview on that page is id 6.
            var sixth = List(text["interviews"])[2];
            Assert.Equal(6, sixth["id"]);
            // As text, answers show response captions, a multiple answer is joined with ", ", and
            // an unanswered COMMENT is "".
            Assert.Equal(new object[] { "Female", "Product A, Product B", "9", "" }, (object[])sixth["values"]);
            var html = Ok(api, "getInterviews", ("questions", "PRODUCTS"), ("format", "html"), ("settings", "{\"rawData\":{\"displayValue\":\"value\",\"separator\":\";\"}}"));
            // displayValue "value" with separator ";" writes the response codes 1;2 instead of
            // their captions.
            Assert.Contains("<tr><td>6</td><td>1;2</td></tr>", (string)((Dictionary<string, object>)Data(html))["html"]);
            Assert.True(html.ContainsKey("stylesheet"));
            // Without questions, the call is refused.
            Assert.Equal("error.noQuestionsDefined", Error(api, "getInterviews"));
        }

        /// <summary>Posts exportTo; answers the file name and the workbook's sheets (name and cell texts).</summary>
        static (string FileName, List<(string Name, List<string[]> Rows)> Sheets) Export(Api api, params (string Name, string Value)[] fields)
        {
            // survey=1 and the Excel format are always sent, so each test adds only the entity and
            // its options.
            var all = new[] { ("action", "exportTo"), ("token", api.Token), ("explicitToken", api.ExplicitToken), ("survey", "1"), ("fileFormat", "excel") }.Concat(fields);
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Referrer = new Uri(Site.BaseUrl);
                var reply = client.PostAsync(Site.BaseUrl + Site.Handler, new FormUrlEncodedContent(all.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).GetAwaiter().GetResult();
                using (var document = SpreadsheetDocument.Open(new MemoryStream(reply.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult()), false))
                {
                    // Every sheet is read in workbook order, with each cell's text row by row.
                    var sheets = document.WorkbookPart.Workbook.Descendants<Sheet>().Select(s => ((string)s.Name,
                        ((WorksheetPart)document.WorkbookPart.GetPartById(s.Id)).Worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.InnerText).ToArray()).ToList())).ToList();
                    return (reply.Content.Headers.ContentDisposition.FileName.Trim('"'), sheets);
                }
            }
        }

        [Fact]
        public void ExportCrossTabWritesASummaryAndASheetPerEdgeResponse()
        {
            var (fileName, sheets) = Export(SignIn(), ("entity", "crosstab"), ("rows", "AGE"), ("columns", "GENDER"), ("edges", "GENDER"));
            Assert.Equal("crosstab.xlsx", fileName);
            // A Summary sheet comes first, then one sheet per GENDER edge page.
            Assert.Equal(new[] { "Summary", "AGE x GENDER - Male", "AGE x GENDER - Female", "AGE x GENDER - Total" }, sheets.Select(s => s.Name));
            // The header row holds the row question, an empty cell above the calculation names,
            // then the column captions.
            Assert.Equal(new[] { "AGE", "", "Male", "Female", "Total" }, sheets[1].Rows[0]);
            // On the Male edge page, 18-24 has no women, so Female is 0 and Total equals Male's 5.
            Assert.Equal(new[] { "18-24", "Count", "5", "0", "5" }, sheets[1].Rows[1]);
        }

        [Fact]
        public void ExportRawDataWritesEveryInterviewNamedFromTheTitle()
        {
            var (fileName, sheets) = Export(SignIn(), ("entity", "rawdata"), ("questions", "GENDER|SATISFACTION"), ("maxPerPage", "2"), ("fileNameFromTitle", "true"));
            // The title built from the questions becomes the file name, with the pipe replaced by
            // a space.
            Assert.Equal("GENDER SATISFACTION.xlsx", fileName);
            // maxPerPage 2 does not limit the export: 31 rows are one header plus all 30
            // interviews.
            Assert.Equal(31, sheets.Single().Rows.Count);
            // Row 3 is interview 3: its id, GENDER caption and SATISFACTION value.
            Assert.Equal(new[] { "3", "Female", "10" }, sheets.Single().Rows[3]);
        }

        /// <summary>Needs the script evaluator (ScriptEvaluator.SelectInterviews) and the sub-population
        /// storage: the universe "Aged 25 and over" (^AGE^ &gt; 1) keeps 23 interviews, and a temporary
        /// sub-population of women among them 8.</summary>
        [Fact]
        public void UniverseAndTemporarySubPopulationFilterTheInterviews()
        {
            var api = SignIn();
            // Universe 1 keeps 23 of the 30 interviews.
            Assert.Equal(new[] { 23.0 }, Row(Page(api, ("rows", "GENDER"), ("calculations", "1"), ("universe", "1")), "Total"));
            // The temporary sub-population is sent as an object with a script. It narrows the 23
            // to the 8 women among them.
            Assert.Equal(new[] { 8.0 }, Row(Page(api, ("rows", "GENDER"), ("calculations", "1"), ("universe", "1"),
                ("subPopulation", "{\"script\":\"^GENDER^ > 1\"}")), "Total"));
        }
    }
}
