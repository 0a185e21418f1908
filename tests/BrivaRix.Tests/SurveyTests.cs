/*
 * Tests the survey actions of the embed handler against the seeded data described below. Private
 * helpers sign in a user, call an action, and either check that the answer succeeded and parse its
 * data, or return the error text unchecked. Lists are turned into dictionaries so one field can be
 * compared across every item, in the order the server returns them. Each test signs in its own
 * Api, and no test depends on another.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>Surveys and their structure, on the seed: survey 1 (questionnaire, 30 interviews,
    /// 2 waves), 2 of another group, 3 deleted, 4 without waves; the user viewer has no
    /// properties right.</summary>
    public class SurveyTests
    {
        /// <summary>
        /// Logs in as the given user, admin by default, and returns the session so Call can be used
        /// right away.
        /// </summary>
        static Api SignIn(string login = Api.AdminLogin)
        {
            var api = new Api();
            api.Login(login);
            return api;
        }

        /// <summary>The data of a successful answer, parsed.</summary>
        static object Data(Api api, string action, params (string, string)[] fields)
        {
            var answer = api.Call(action, fields);
            // Writing 1.Equals(...) compares the value as an int, so success must come back as the
            // integer 1; on failure the message gives the action and the server's data.
            Assert.True(1.Equals(answer["success"]), action + ": " + answer["data"]);
            return Api.Parse((string)answer["data"]);
        }

        /// <summary>
        /// Returns data as text without checking success, so it is only useful on answers that are
        /// expected to fail.
        /// </summary>
        static string Error(Api api, string action, params (string, string)[] fields) => (string)api.Call(action, fields)["data"];

        static Dictionary<string, object> Object(Api api, string action, params (string, string)[] fields) =>
            (Dictionary<string, object>)Data(api, action, fields);

        /// <summary>
        /// Every item must be a dictionary, or the cast throws; non-list data throws as well.
        /// </summary>
        static List<Dictionary<string, object>> List(object data) => ((System.Collections.IEnumerable)data).Cast<Dictionary<string, object>>().ToList();

        /// <summary>
        /// A missing key in any item throws, so this also checks that the field is present
        /// everywhere.
        /// </summary>
        static List<object> Values(object data, string key) => List(data).Select(d => d[key]).ToList();

        [Fact]
        public void GetSurveysListsTheSurveysOfTheUsersGroupThatAreNotDeleted()
        {
            // Surveys 2 (another group) and 3 (deleted) are left out, and the remaining ids must
            // come in the order 1, 4.
            Assert.Equal(new List<object> { 1, 4 }, Values(Data(SignIn(), "getSurveys"), "id"));
        }

        [Fact]
        public void SurveyIsSelectedByIdNameOrObject()
        {
            var api = SignIn();
            // The survey can be named by id, by name, or by a JSON object holding either one, and
            // all four resolve to the same survey.
            foreach (var survey in new[] { "1", "Customer satisfaction", "{\"id\":1}", "{\"name\":\"Customer satisfaction\"}" })
                Assert.Equal("Customer satisfaction", Object(api, "getSurveyStatus", ("survey", survey))["name"]);
        }

        [Fact]
        public void SurveySelectionErrors()
        {
            var api = SignIn();
            // Naming no survey: the admin's context holds its last survey, the analyst has none.
            Assert.Equal("error.cannotFoundSurvey", Error(api, "getSurveyStatus"));
            var analyst = new Api();
            analyst.Login("analyst", "Member#2026");
            // The analyst has no survey in context, so naming none is a missing-parameter error
            // rather than a lookup failure.
            Assert.Equal("error.expectedSurveyParam", Error(analyst, "getSurveyStatus"));
            Assert.Equal("error.cannotFoundSurvey", Error(api, "getSurveyStatus", ("survey", "99")));
            Assert.Equal("error.cannotFoundSurvey", Error(api, "getSurveyStatus", ("survey", "No such survey")));
            // A deleted survey and one from another group give their own errors, not
            // cannotFoundSurvey.
            Assert.Equal("error.surveyDeleted", Error(api, "getSurveyStatus", ("survey", "3")));
            Assert.Equal("error.surveyAccessDenied", Error(api, "getSurveyStatus", ("survey", "{\"id\":2}")));
        }

        [Fact]
        public void GetSurveyStatusCountsInterviewsQuestionsAndWaves()
        {
            var state = Object(SignIn(), "getSurveyStatus", ("survey", "1"));
            Assert.Equal(30, state["interviews"]);
            // Six questions are counted for survey 1.
            Assert.Equal(6, state["questions"]);
            Assert.Equal(2, state["waves"]);
        }

        [Fact]
        public void SaveSurveySettingsStoresEachSettingThatGetSurveySettingsReadsBack()
        {
            // The viewer has no properties right but can still save settings.
            var api = SignIn("viewer");
            api.Call("saveSurveySettings", ("survey", "1"), ("language", "fr"), ("universe", "Aged 25 and over"), ("weighting", "1"),
                ("level", "Interview"), ("captionInTree", "shortcut"),
                ("totalResponses", "{\"rows\":{\"groupAll\":true,\"caption\":\"Total\",\"position\":\"last\"}}"));
            var settings = Object(api, "getSurveySettings", ("survey", "1"));
            // The stored values read back in another form: language "fr" becomes 2, the universe
            // name "Aged 25 and over" becomes 1, the level caption "Interview" becomes 1, and
            // weighting stays 1.
            Assert.Equal(new object[] { 2, 1, 1, 1, "shortcut" },
                new[] { settings["language"], settings["universe"], settings["weighting"], settings["level"], settings["captionInTree"] });
            // On readback groupAll becomes rows.enable, "last" becomes position 1, and the caption
            // moves into rows.response.
            var rows = (Dictionary<string, object>)((Dictionary<string, object>)settings["totalResponses"])["rows"];
            Assert.Equal(true, rows["enable"]);
            Assert.Equal(1, rows["position"]);
            Assert.Equal("Total", ((Dictionary<string, object>)rows["response"])["caption"]);

            // Saving weighting -1 answers with weighting 0, so -1 turns weighting off.
            Assert.Equal(0, Object(api, "saveSurveySettings", ("survey", "1"), ("weighting", "-1"))["weighting"]);
        }

        [Fact]
        public void SaveSurveySettingsAbortsOnAnInvalidEntry()
        {
            var api = SignIn("viewer");
            var invalid = new[]
            {
                ("language", "de", "error.cannotFoundSurveyLanguage"),
                ("universe", "9", "error.cannotFoundSpecifyUniverse"),
                ("weighting", "5", "error.cannotFoundSpecifyWeighting"),
                ("level", "7", "error.cannotFoundSpecifyLevel")
            };
            foreach (var (name, value, error) in invalid)
                Assert.Equal(error, Error(api, "saveSurveySettings", ("survey", "1"), ("captionInDimension", "shortcut"), (name, value)));
            // captionInDimension still reads "caption", so none of the four calls stored anything,
            // even the valid field.
            Assert.Equal("caption", Object(api, "getSurveySettings", ("survey", "1"))["captionInDimension"]);
        }

        [Fact]
        public void GetQuestionsGivesTheQuestionnaireTreeWithoutHiddenQuestions()
        {
            // Passing verbose gives each question's type and responses; questions that are not
            // visible are left out of the tree.
            var tree = List(Data(SignIn(), "getQuestions", ("survey", "1"), ("verbose", "1")));
            Assert.Equal(new List<object> { "PROFILE", "OPINION" }, Values(tree, "shortcut"));
            var profile = List(tree[0]["children"]);
            Assert.Equal(new List<object> { "GENDER", "AGE" }, Values(profile, "shortcut"));
            Assert.Equal("closedSingle", profile[0]["type"]);
            Assert.Equal(new List<object> { "Male", "Female" }, Values(profile[0]["responses"], "caption"));
        }

        [Fact]
        public void GetResponsesCountsTheInterviewsOfEachResponseWhenVerbose()
        {
            var api = SignIn();
            Assert.Equal(new List<object> { "Male", "Female" }, Values(Data(api, "getResponses", ("survey", "1"), ("question", "GENDER")), "caption"));
            // A question can be named by shortcut or by id "2"; the verbose counts 20 and 10 add
            // up to the survey's 30 interviews.
            Assert.Equal(new List<object> { 20, 10 }, Values(Data(api, "getResponses", ("survey", "1"), ("question", "2"), ("verbose", "1")), "count"));
        }

        [Fact]
        public void GetResponsesNeedsAClosedQuestion()
        {
            var api = SignIn();
            Assert.Equal("error.expectedQuestionParam", Error(api, "getResponses", ("survey", "1")));
            Assert.Equal("error.cannotFoundQuestion", Error(api, "getResponses", ("survey", "1"), ("question", "NOPE")));
            // SATISFACTION exists but is not closed, so it has no responses to list.
            Assert.Equal("error.expectedClosedQuestion", Error(api, "getResponses", ("survey", "1"), ("question", "SATISFACTION")));
        }

        [Fact]
        public void SearchFindsVisibleQuestionsByShortcutOrCaption()
        {
            var api = SignIn();
            // Search ignores case: "age" finds AGE. Text such as "our serv" is found inside a
            // caption.
            Assert.Equal(new List<object> { "AGE" }, Values(Data(api, "search", ("survey", "1"), ("question", "age")), "shortcut"));
            Assert.Equal(new List<object> { "COMMENT" }, Values(Data(api, "search", ("survey", "1"), ("question", "our serv")), "shortcut"));
            // An empty match comes back as an empty array, which is cast to object[] here.
            Assert.Empty((object[])Data(api, "search", ("survey", "1"), ("question", "weight")));
            // A lone "%" matches nothing, so it does not act as a wildcard.
            Assert.Empty((object[])Data(api, "search", ("survey", "1"), ("question", "%")));
            Assert.Equal("error.expectedQuestionParam", Error(api, "search", ("survey", "1")));
        }

        [Fact]
        public void GetLanguagesListsTheSurveyLanguages()
        {
            Assert.Equal(new List<object> { "en", "fr" }, Values(Data(SignIn(), "getLanguages", ("survey", "1")), "abbreviation"));
        }

        [Fact]
        public void GetWavesListsTheWavesOfASurfFileSurvey()
        {
            var api = SignIn();
            Assert.Equal(new List<object> { "Wave 1", "Wave 2" }, Values(Data(api, "getWaves", ("survey", "1")), "name"));
            // Survey 4 has no waves, and getWaves answers that it expected a surf file.
            Assert.Equal("error.expectedSurfFile", Error(api, "getWaves", ("survey", "4")));
        }

        [Fact]
        public void GetUniversesListsTheUniverses()
        {
            Assert.Equal(new List<object> { "Aged 25 and over" }, Values(Data(SignIn(), "getUniverses", ("survey", "1")), "name"));
        }

        [Fact]
        public void GetWeightingsListsTheWeightings()
        {
            // The single weighting uses question 8.
            Assert.Equal(new List<object> { 8 }, Values(Data(SignIn(), "getWeightings", ("survey", "1")), "questionId"));
        }

        [Fact]
        public void GetLevelsListsTheLoopLevels()
        {
            Assert.Equal(new List<object> { "Interview" }, Values(Data(SignIn(), "getLevels", ("survey", "1")), "caption"));
        }

        [Fact]
        public void PropertyListsNeedTheirRight()
        {
            var viewer = SignIn("viewer");
            // Each of these four property lists is refused to the viewer, even though the viewer
            // can save settings.
            foreach (var action in new[] { "getWaves", "getUniverses", "getWeightings", "getLevels" })
                Assert.Equal("error.unauthorizedQuery", Error(viewer, action, ("survey", "1")));
        }
    }
}
