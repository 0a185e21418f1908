/*
 * Drives the running site's handler through Api and reads the DbCache and LoopLevels tables
 * directly over MySQL to tell a cached list answer from a rebuilt one. Each test signs in as the
 * administrator and calls list actions. It compares the cache row's id, key or stored JSON before
 * and after a change that it makes with Execute. Because the tests edit shared rows, they depend
 * on the assembly-wide setting that runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using Xunit;

namespace BrivaRix.Tests
{
    /// <summary>The request cache of the survey lists (levels, waves, weightings), on the seed.
    /// No answer tells a cached list from a rebuilt one, so the tests read the DbCache table: an
    /// answer from the cache saves nothing, a rebuilt one saves its entry anew (a new row id). No
    /// action writes loop levels or dates an entry, so those changes are made in the database.</summary>
    public class CacheTests
    {
        /// <summary>
        /// The database name comes from BRIVARIX_DB_NAME and defaults to "brivarix"; the host, port
        /// and credentials are fixed.
        /// </summary>
        static readonly string Connection = "Server=127.0.0.1;Port=3306;Database=" +
            (Environment.GetEnvironmentVariable("BRIVARIX_DB_NAME") ?? "brivarix") + ";User ID=brivarix;Password=brivarix;";

        /// <summary>
        /// Login's answer is ignored. If sign-in fails, the tokens stay empty and the failure shows
        /// up later, at List's success assertion.
        /// </summary>
        static Api SignIn(string login = Api.AdminLogin)
        {
            var api = new Api();
            api.Login(login);
            return api;
        }

        /// <summary>The list's JSON, as the answer's data.</summary>
        static string List(Api api, string action, string survey)
        {
            var answer = api.Call(action, ("survey", survey));
            // The serializer gives the number as a boxed int, so 1.Equals is true only for a
            // success of exactly 1. The message carries the handler's data so that the error is
            // visible.
            Assert.True(1.Equals(answer["success"]), action + ": " + answer["data"]);
            return (string)answer["data"];
        }

        /// <summary>The newest shared entry whose key starts with the list's prefix (Id, CacheKey, Data), or null.</summary>
        static object[] Entry(string key, int survey)
        {
            using (var connection = new MySqlConnection(Connection))
            {
                connection.Open();
                // Matching the key itself or the key plus "-" lets "wave" find "wave-…" but not
                // "waves". UserId = 0 keeps only shared entries, and the highest Id is the most
                // recently saved one.
                var command = new MySqlCommand("SELECT Id, CacheKey, Data FROM DbCache WHERE (CacheKey = @key OR CacheKey LIKE CONCAT(@key, '-%'))" +
                    " AND SurveyId = @survey AND UserId = 0 ORDER BY Id DESC LIMIT 1", connection);
                command.Parameters.AddWithValue("@key", key);
                command.Parameters.AddWithValue("@survey", survey);
                using (var reader = command.ExecuteReader())
                    return reader.Read() ? new object[] { reader.GetInt32(0), reader.GetString(1), reader.GetString(2) } : null;
            }
        }

        static void Execute(string sql)
        {
            using (var connection = new MySqlConnection(Connection))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void VerboseListIsNotAnsweredFromThePlainListsEntry()
        {
            var api = SignIn();
            // The second call is answered from the plain entry, so the verbose call below shows
            // whether it wrongly reuses that entry.
            Assert.DoesNotContain("definition", List(api, "getTabStyles", "1"));
            Assert.DoesNotContain("definition", List(api, "getTabStyles", "1"));
            var verbose = api.Call("getTabStyles", ("verbose", "1"));
            Assert.Contains("definition", (string)verbose["data"]);
        }

        [Fact]
        public void UnchangedListsAreAnsweredFromTheCacheUntilTheDayTurns()
        {
            var api = SignIn();
            var list = List(api, "getWaves", "1");
            var entry = Entry("wave", 1);
            // The cache holds the answer's JSON unchanged.
            Assert.Equal(list, entry[2]);
            Assert.Equal(list, List(api, "getWaves", "1"));
            // The same row id means the second call saved nothing.
            Assert.Equal(entry[0], Entry("wave", 1)[0]);
            // Moving SavedAt back one day makes the entry look as if it were saved the day before.
            Execute("UPDATE DbCache SET SavedAt = SavedAt - INTERVAL 1 DAY WHERE SurveyId = 1 AND CacheKey LIKE 'wave-%'");
            var aged = Entry("wave", 1)[0];
            List(api, "getWaves", "1");
            Assert.NotEqual(aged, Entry("wave", 1)[0]);
        }

        [Fact]
        public void ChangedListIsRebuiltAndItsOldEntryRemoved()
        {
            var api = SignIn();
            Assert.Equal("[]", List(api, "getLevels", "4"));
            // Survey 4 starts with no loop levels, as the "[]" above asserts, so this is the key
            // of the empty list.
            var before = (string)Entry("looplevel", 4)[1];
            Execute("INSERT INTO LoopLevels (SurveyId, Caption) VALUES (4, 'Brand')");
            try
            {
                Assert.Contains("\"caption\":\"Brand\"", List(api, "getLevels", "4"));
                Assert.NotEqual(before, Entry("looplevel", 4)[1]);
                // The old full key used as a prefix must find nothing, so the stale entry was
                // deleted rather than left beside the new one.
                Assert.Null(Entry(before, 4));
            }
            finally
            {
                // This removes every loop level of survey 4 and restores the empty state that the
                // test's first assertion needs on the next run.
                Execute("DELETE FROM LoopLevels WHERE SurveyId = 4");
            }
        }

        [Fact]
        public void TransactionItemsAnswerFromTheCacheAndSaveNothingUnderAnotherList()
        {
            var api = SignIn();
            var levels = List(api, "getLevels", "1");
            var answer = api.Call("doTransaction", ("transactions",
                "[{\"action\":\"getLevels\",\"survey\":1},{\"action\":\"getSurveySettings\",\"survey\":1}]"));
            var items = ((object[])answer["data"]).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal(levels, items[0]["data"]);
            Assert.Contains("\"captionInTree\"", (string)items[1]["data"]);
            // The plain list still matches, so the transaction's settings item was not saved under
            // the levels' entry.
            Assert.Equal(levels, List(api, "getLevels", "1"));
        }
    }
}
