/*
 * Drives the survey-scoped actions of the web API for profiles, sub-populations, calculated
 * questions and script checks, each through its own signed-in Api session. Call adds survey 1 to
 * every request. Raw and Error assert the success flag and return the answer's data string, and
 * Data, Object and List parse and cast it. ScriptError flattens a script error into one comparable
 * string. Most tests that save a lasting item delete it before returning, so the seed's counts
 * hold for the other tests.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>Profiles, sub-populations, calculated questions and the script language, on
    /// survey 1 of the seed (30 interviews: 20 men, AGE 18-24 for 7, SATISFACTION of 7 and over
    /// for 11, PRODUCTS A or B for 20); the seed's profile "About you", sub-population "Men" and
    /// calculated question SATISFIED belong to the administrator.</summary>
    public class ScriptTests
    {
        /// <summary>
        /// Guid put in a user sharing entry. The session signed in as "viewer" then lists the
        /// shared profile, so this is that account's guid.
        /// </summary>
        const string Viewer = "5b7e2c14-9d3a-4f61-8c2e-7a1d9e4b3c40";

        /// <summary>
        /// Each call builds a fresh Api and logs in, so each result is a separate session.
        /// Temporary sub-populations depend on this.
        /// </summary>
        static Api SignIn(string login = Api.AdminLogin, string password = Api.AdminPassword)
        {
            var api = new Api();
            api.Login(login, password);
            return api;
        }

        /// <summary>
        /// The survey field comes first, followed by the test's own fields in their given order.
        /// </summary>
        static Dictionary<string, object> Call(Api api, string action, params (string, string)[] fields) =>
            api.Call(action, new[] { ("survey", "1") }.Concat(fields).ToArray());

        /// <summary>The data of a successful answer.</summary>
        static string Raw(Api api, string action, params (string, string)[] fields)
        {
            var answer = Call(api, action, fields);
            // 1.Equals needs the parsed success flag to be a boxed int 1. The failure message
            // carries the server's data so the returned error code shows in the test output.
            Assert.True(1.Equals(answer["success"]), action + ": " + answer["data"]);
            return (string)answer["data"];
        }

        static object Data(Api api, string action, params (string, string)[] fields) => Api.Parse(Raw(api, action, fields));

        static Dictionary<string, object> Object(Api api, string action, params (string, string)[] fields) =>
            (Dictionary<string, object>)Data(api, action, fields);

        /// <summary>
        /// Takes any IEnumerable, not only a list, and casts each element to a dictionary. A parsed
        /// JSON array arrives as object[] (see the cast in
        /// SaveCalculatedQuestionRefusesAScriptErrorOrNoShortcut).
        /// </summary>
        static List<Dictionary<string, object>> List(object data) => ((System.Collections.IEnumerable)data).Cast<Dictionary<string, object>>().ToList();

        static string Error(Api api, string action, params (string, string)[] fields)
        {
            var answer = Call(api, action, fields);
            // Compares against int 0, so a failed answer must carry a success flag of exactly 0.
            Assert.Equal(0, answer["success"]);
            return (string)answer["data"];
        }

        /// <summary>An error of a script as "message start length".</summary>
        static string ScriptError(string json)
        {
            var error = (Dictionary<string, object>)Api.Parse(json);
            // start is a zero-based character offset into the script and length counts characters.
            // Both come back as parsed JSON numbers.
            return error["message"] + " " + error["start"] + " " + error["length"];
        }

        /// <summary>
        /// validateScript's data parses to a plain number: the count of interviews that the script
        /// selects.
        /// </summary>
        static object Count(Api api, string script) => Data(api, "validateScript", ("script", script));

        [Fact]
        public void ValidateScriptGivesTheNumberOfInterviewsTheScriptSelects()
        {
            var api = SignIn();
            // The seed has 30 interviews and ^AGE^ <= 1 selects 7 (see
            // SaveSubPopulationStoresItsScriptThatGetSubPopulationGives), so AGE above 1 gives 30
            // − 7 = 23.
            Assert.Equal(23, Count(api, "^AGE^ > 1"));
        }

        [Fact]
        public void ValidateScriptReportsTheFirstErrorWhereTheUserTypedIt()
        {
            var api = SignIn();
            // "^AGE^ > 1 and ^FOO^ = 2": ^AGE^ spans offsets 0 to 4, "and" spans 10 to 12, and
            // ^FOO^ starts at 14 with length 5. Only this one error comes back, even though the
            // script has more text after it.
            Assert.Equal("error.scriptUnknownQuestion 14 5", ScriptError(Error(api, "validateScript", ("script", "^AGE^ > 1 and ^FOO^ = 2"))));
        }

        [Fact]
        public void ValidateCleanupScriptChecksTheScript()
        {
            var api = SignIn();
            Assert.Equal("", Raw(api, "validateCleanupScript", ("script", "^AGE^ = 1")));
            // The error points at offset 9 with length 1, which is the last character of the
            // ten-character script and not the bracket at offset 8.
            Assert.Equal("error.scriptUnbalancedBracket 9 1", ScriptError(Error(api, "validateCleanupScript", ("script", "^AGE^ = (1"))));
            // An empty script gets a bare error code rather than a JSON error, so ScriptError is
            // not applied.
            Assert.Equal("error.expectedDefinitionOrScript", Error(api, "validateCleanupScript", ("script", "")));
        }

        [Fact]
        public void ValidateCalculatedResponseChecksTheScriptOfAClosedQuestion()
        {
            var api = SignIn();
            // The script is accepted under the field name "definition" as well as "script". With
            // neither field present, the call fails as checked below.
            Assert.Equal("", Raw(api, "validateCalculatedResponse", ("question", "AGE"), ("definition", "^AGE^ Has {1; 2}")));
            Assert.Equal("error.scriptUnknownQuestion 1 5", ScriptError(Error(api, "validateCalculatedResponse", ("question", "AGE"), ("script", "^AGX^ Has {1}"))));
            // SATISFACTION is not a closed question, and that is reported even though the script
            // "1" is given.
            Assert.Equal("error.expectedClosedQuestion", Error(api, "validateCalculatedResponse", ("question", "SATISFACTION"), ("script", "1")));
            Assert.Equal("error.expectedQuestionParam", Error(api, "validateCalculatedResponse", ("question", "")));
            Assert.Equal("error.expectedDefinitionOrScript", Error(api, "validateCalculatedResponse", ("question", "AGE")));
        }

        [Fact]
        public void GetProfilesListsTheProfilesWithTheirQuestions()
        {
            // verbose=1 makes each profile carry its questions. "About you" is the seed profile
            // owned by the administrator.
            var profile = List(Data(SignIn(), "getProfiles", ("verbose", "1"))).Single(p => (string)p["name"] == "About you");
            var questions = List(profile["questions"]);
            Assert.Equal(new object[] { "Gender", "Age band" }, questions.Select(q => q["caption"]).ToArray());
            // In the seed, the second response of the first question (Gender) is hidden.
            Assert.Equal(false, List(questions[0]["responses"])[1]["visible"]);
        }

        [Fact]
        public void SaveProfileKeepsTheRequestsQuestionsThatGetQuestionsReadsBack()
        {
            var api = SignIn();
            // The definition is a JSON array mixing objects with plain shortcuts. An object can
            // override the caption and choose a subset of responses in its own order. The unknown
            // NOPE is dropped without failing the save.
            var saved = Object(api, "saveProfile", ("name", "Opinion"),
                ("definition", "[{\"shortcut\":\"PRODUCTS\",\"caption\":\"Products\",\"responses\":[\"3\",\"1\"]},\"SATISFACTION\",\"NOPE\"]"));
            var questions = List(Data(api, "getQuestions", ("profile", saved["id"].ToString()), ("verbose", "1")));
            Assert.Equal(new object[] { "PRODUCTS", "SATISFACTION" }, questions.Select(q => q["shortcut"]).ToArray());
            Assert.Equal("Products", questions[0]["caption"]);
            // The response codes "3" then "1" come back in the requested order, as Product C then
            // Product A.
            Assert.Equal(new object[] { "Product C", "Product A" }, List(questions[0]["responses"]).Select(r => r["caption"]).ToArray());

            // Saving with an id updates that profile. With no definition given, it keeps its two
            // questions.
            Assert.Equal("Opinion 2", Object(api, "saveProfile", ("id", saved["id"].ToString()), ("name", "Opinion 2"))["name"]);
            // getQuestions finds a profile by its name as well as by its id.
            Assert.Equal(2, List(Data(api, "getQuestions", ("profile", "Opinion 2"))).Count);
            Call(api, "deleteProfile", ("id", saved["id"].ToString()));
        }

        [Fact]
        public void SaveProfileNeedsAKnownQuestion()
        {
            var api = SignIn();
            Assert.Equal("error.invalidProfileDefinition", Error(api, "saveProfile", ("name", "Empty"), ("definition", "[\"NOPE\"]")));
            // A definition whose only question is unknown, or no definition at all, is refused.
            // Nothing is stored, so the name "Empty" is not found afterwards.
            Assert.Equal("error.invalidProfileDefinition", Error(api, "saveProfile", ("name", "Empty")));
            Assert.Equal("error.cannotFoundProfile", Error(api, "getQuestions", ("profile", "Empty")));
        }

        [Fact]
        public void DeleteProfileTakesItOutOfTheList()
        {
            var api = SignIn();
            var id = Object(api, "saveProfile", ("name", "To delete"), ("definition", "[\"AGE\"]"))["id"];
            // deleteProfile answers with the deleted profile's data, including its name.
            Assert.Equal("To delete", Object(api, "deleteProfile", ("id", id.ToString()))["name"]);
            Assert.DoesNotContain(id, List(Data(api, "getProfiles")).Select(p => p["id"]));
            Assert.Equal("error.cannotFoundProfile", Error(api, "getQuestions", ("profile", id.ToString())));
            // An unknown id in deleteProfile gives a different code from the one getQuestions
            // gives.
            Assert.Equal("error.cannotFoundSpecifyProfile", Error(api, "deleteProfile", ("id", "999")));
        }

        [Fact]
        public void AProfileSharedWithAUserIsInItsList()
        {
            var api = SignIn();
            var id = Object(api, "saveProfile", ("name", "Shared"), ("definition", "[\"GENDER\"]"))["id"];
            var viewer = SignIn("viewer");
            // Before it is shared, the new profile is absent from the viewer's list.
            Assert.DoesNotContain(id, List(Data(viewer, "getProfiles")).Select(p => p["id"]));
            // One user entry with permission 1 is enough to make the profile appear in the
            // viewer's list.
            Data(api, "saveSharing", ("profile", id.ToString()), ("sharings", "[{\"type\":\"user\",\"guid\":\"" + Viewer + "\",\"permission\":1}]"));
            Assert.Contains(id, List(Data(viewer, "getProfiles")).Select(p => p["id"]));
            Call(api, "deleteProfile", ("id", id.ToString()));
        }

        [Fact]
        public void SaveSubPopulationStoresItsScriptThatGetSubPopulationGives()
        {
            var api = SignIn();
            // The double spaces in the script are collapsed on save, and the stored form is echoed
            // back.
            var saved = Object(api, "saveSubPopulation", ("name", "Young"), ("description", "Under 25"), ("script", "^AGE^  <=  1"));
            Assert.Equal("^AGE^ <= 1", saved["script"]);
            var read = Object(api, "getSubPopulation", ("name", "Young"), ("verbose", "1"));
            Assert.Equal(new[] { saved["id"], "Under 25", "^AGE^ <= 1" }, new[] { read["id"], read["description"], read["script"] });
            // Without verbose, the answer leaves out the script. The sub-population is looked up
            // by id here and by name above.
            Assert.False(Object(api, "getSubPopulation", ("id", saved["id"].ToString())).ContainsKey("script"));
            // The normalized script selects 7 interviews, the seed's AGE 18-24 count.
            Assert.Equal(7, Count(api, (string)read["script"]));
            Call(api, "deleteSubPopulation", ("id", saved["id"].ToString()));
        }

        [Fact]
        public void SaveSubPopulationChecksTheScript()
        {
            var api = SignIn();
            // Offset 0 and length 6 cover "^NOPE^". A failed save stores nothing, so "Bad" is not
            // found afterwards.
            Assert.Equal("error.scriptUnknownQuestion 0 6", ScriptError(Error(api, "saveSubPopulation", ("name", "Bad"), ("script", "^NOPE^ = 1"))));
            Assert.Equal("error.expectedDefinitionOrScript", Error(api, "saveSubPopulation", ("name", "No script")));
            Assert.Equal("error.cannotFoundSpecifySubPopulation", Error(api, "getSubPopulation", ("name", "Bad")));
        }

        [Fact]
        public void ATemporarySubPopulationBelongsToTheSession()
        {
            var api = SignIn();
            // The temporary flag is accepted as "true" here and as "1" further down.
            var temporary = Object(api, "saveSubPopulation", ("name", "Women for now"), ("temporary", "true"), ("script", "^GENDER^ = 2"));
            var id = (int)temporary["id"];
            // Temporary ids are at or below -10000, away from stored ids.
            Assert.True(id <= -10000 && true.Equals(temporary["temporary"]));
            // Saving again with the temporary id renames the same item in place, keeping its id,
            // and needs no script.
            Assert.Equal(id, Object(api, "saveSubPopulation", ("id", id.ToString()), ("name", "Women"))["id"]);
            Assert.Contains("Women", List(Data(api, "getSubPopulations")).Select(s => s["name"]));
            // A new sign-in is a new session and does not list the first session's temporary
            // sub-population.
            Assert.DoesNotContain(id, List(Data(SignIn(), "getSubPopulations")).Select(s => s["id"]));

            // Saving the stored sub-population 1 with the temporary flag makes a temporary copy
            // with a new negative id. The stored one keeps its script, read back below.
            var copy = Object(api, "saveSubPopulation", ("id", "1"), ("temporary", "1"), ("script", "^GENDER^ = 1 and ^AGE^ = 1"));
            Assert.True((int)copy["id"] <= -10000);
            Assert.Equal("^GENDER^ Has {1}", Object(api, "getSubPopulation", ("id", "1"), ("verbose", "1"))["script"]);
        }

        [Fact]
        public void SaveSubPopulationMakesOnePerSelectedResponse()
        {
            var api = SignIn();
            // The question parameter names a closed question and the response codes to use. In the
            // name template, {Q} becomes the question caption and {R} each response caption. The
            // answer's "success" list holds one entry per response made.
            var made = List(Object(api, "saveSubPopulation", ("question", "{\"shortcut\":\"AGE\",\"responses\":[\"1\",\"4\"]}"), ("name", "{Q}: {R}"))["success"]);
            var subPopulations = made.Select(m => (Dictionary<string, object>)m["subPopulation"]).ToList();
            Assert.Equal(new object[] { "Age band: 18-24", "Age band: 50 and over" }, subPopulations.Select(s => s["name"]).ToArray());
            var scripts = subPopulations.Select(s => (string)Object(api, "getSubPopulation", ("id", s["id"].ToString()), ("verbose", "1"))["script"]);
            // Each generated script selects the interviews of its response: 7 for 18-24 and 8 for
            // 50 and over.
            Assert.Equal(new object[] { 7, 8 }, scripts.Select(s => Count(api, s)).ToArray());
            // An open question is refused before any sub-population is made.
            Assert.Equal("error.expectedClosedQuestion", Error(api, "saveSubPopulation", ("question", "SATISFACTION")));
            foreach (var s in subPopulations)
                Call(api, "deleteSubPopulation", ("id", s["id"].ToString()));
        }

        [Fact]
        public void DeleteSubPopulationTakesItOutOfTheList()
        {
            var api = SignIn();
            var id = Object(api, "saveSubPopulation", ("name", "Gone"), ("script", "^AGE^ = 4"))["id"].ToString();
            // deleteSubPopulation answers with the deleted item's data, including its name.
            Assert.Equal("Gone", Object(api, "deleteSubPopulation", ("id", id))["name"]);
            Assert.DoesNotContain("Gone", List(Data(api, "getSubPopulations")).Select(s => s["name"]));
            Assert.Equal("error.cannotFoundSpecifySubPopulation", Error(api, "getSubPopulation", ("id", id)));
            // With no id at all, the error is invalidSubPopulationId rather than a not-found code.
            Assert.Equal("error.invalidSubPopulationId", Error(api, "deleteSubPopulation"));
        }

        [Fact]
        public void SaveSurveySettingsTakesASubPopulation()
        {
            var api = SignIn("member", "Member#2026");
            // A sub-population given by name is stored as its id, so "Men" gives 1. The value -1
            // is accepted and echoed as is.
            Assert.Equal(1, Object(api, "saveSurveySettings", ("subPopulation", "Men"))["subPopulation"]);
            Assert.Equal(-1, Object(api, "saveSurveySettings", ("subPopulation", "-1"))["subPopulation"]);
            Assert.Equal("error.cannotFoundSpecifySubPopulation", Error(api, "saveSurveySettings", ("subPopulation", "Nobody")));
        }

        [Fact]
        public void GetCalculatedQuestionsListsThemWithTheirScriptsWhenVerbose()
        {
            var api = SignIn();
            // verbose=1 adds each calculated question's script. SATISFIED comes from the seed.
            var satisfied = List(Data(api, "getCalculatedQuestions", ("verbose", "1"))).Single(q => (string)q["shortcut"] == "SATISFIED");
            Assert.Equal("^SATISFACTION^ >= 7", satisfied["script"]);
            Assert.False(List(Data(api, "getCalculatedQuestions")).Single(q => (string)q["shortcut"] == "SATISFIED").ContainsKey("script"));
            // The viewer account is refused this listing entirely.
            Assert.Equal("error.unauthorizedQuery", Error(SignIn("viewer"), "getCalculatedQuestions"));
        }

        [Fact]
        public void SaveCalculatedQuestionWithOneScriptOrOnePerResponse()
        {
            var api = SignIn();
            // The level arrives as a string and comes back as the number 1. The script is
            // normalized, and one script makes the type "single".
            var single = Object(api, "saveCalculatedQuestion", ("shortcut", "YOUNG"), ("caption", "Young"), ("level", "1"), ("script", "^AGE^  <=  2"));
            Assert.Equal(new object[] { "single", "^AGE^ <= 2", 1 }, new[] { single["type"], single["script"], single["level"] });

            // A responses array makes a "multiple" question. Each response takes its script under
            // "script" or "definition", and entry codes are given as 1, 2 in array order.
            var multiple = Object(api, "saveCalculatedQuestion", ("shortcut", "SEGMENT"),
                ("responses", "[{\"name\":\"Men\",\"script\":\"^GENDER^ = 1\"},{\"name\":\"Satisfied\",\"definition\":\"^SATISFACTION^>=7\"}]"));
            var responses = List(multiple["responses"]);
            // "^SATISFACTION^>=7" is stored with spaces around the operator, just as doubled
            // spaces are collapsed.
            Assert.Equal(new object[] { "1:Men:^GENDER^ = 1", "2:Satisfied:^SATISFACTION^ >= 7" },
                responses.Select(r => r["entryCode"] + ":" + r["caption"] + ":" + r["script"]).ToArray());
            Assert.Equal("multiple", List(Data(api, "getCalculatedQuestions")).Single(q => q["id"].Equals(multiple["id"]))["type"]);
            Call(api, "deleteCalculatedQuestion", ("id", single["id"].ToString()));
            Call(api, "deleteCalculatedQuestion", ("id", multiple["id"].ToString()));
        }

        [Fact]
        public void SaveCalculatedQuestionRefusesAScriptErrorOrNoShortcut()
        {
            var api = SignIn();
            // The data is a JSON array of per-response errors with zero-based indexes. Response
            // A's script "1" passes, and B at index 1 fails.
            var errors = Error(api, "saveCalculatedQuestion", ("shortcut", "BAD"), ("responses", "[{\"name\":\"A\",\"script\":\"1\"},{\"name\":\"B\",\"script\":\"^ZZZ^\"}]"));
            var error = (Dictionary<string, object>)((object[])Api.Parse(errors))[0];
            Assert.Equal(new object[] { 1, "error.scriptUnknownQuestion" }, new[] { error["index"], error["message"] });
            Assert.Equal("error.expectedShortcut", Error(api, "saveCalculatedQuestion", ("script", "^AGE^ = 1")));
            // A response without a script or definition is refused as a whole.
            Assert.Equal("error.invalidResponseObject", Error(api, "saveCalculatedQuestion", ("shortcut", "BAD"), ("responses", "[{\"name\":\"A\"}]")));
            // No BAD question was stored by any of the refused saves, even though response A was
            // valid.
            Assert.DoesNotContain("BAD", List(Data(api, "getCalculatedQuestions")).Select(q => q["shortcut"]));
        }

        [Fact]
        public void ValidateCalculatedQuestionGivesEachResponsesCountOrError()
        {
            var result = Object(SignIn(), "validateCalculatedQuestion",
                ("responses", "[{\"name\":\"Men\",\"script\":\"^GENDER^ = 1\"},{\"name\":\"X\",\"script\":\"^ZZZ^ = 1\"}]"));
            // "errors" counts the failing responses. "results" holds, per index, either a count or
            // a message.
            Assert.Equal(1, result["errors"]);
            var results = List(result["results"]);
            // Index 0 selects 20 interviews, the seed's men.
            Assert.Equal(new object[] { 0, 20 }, new[] { results[0]["index"], results[0]["result"] });
            Assert.Equal(new object[] { 1, "error.scriptUnknownQuestion" }, new[] { results[1]["index"], results[1]["message"] });
        }

        [Fact]
        public void DeleteCalculatedQuestionTakesItOutOfTheList()
        {
            var api = SignIn();
            var id = Object(api, "saveCalculatedQuestion", ("shortcut", "GONE"), ("script", "^AGE^ = 1"))["id"];
            // The delete answers with the deleted question, so its shortcut can be checked. The id
            // 999 below has no question.
            Assert.Equal("GONE", Object(api, "deleteCalculatedQuestion", ("id", id.ToString()))["shortcut"]);
            Assert.DoesNotContain(id, List(Data(api, "getCalculatedQuestions")).Select(q => q["id"]));
            Assert.Equal("error.cannotFoundSpecifyCalculatedQuestion", Error(api, "deleteCalculatedQuestion", ("id", "999")));
        }
    }
}
