// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// Cached answers in the DbCache table, one per key, survey and user (0: shared by all
    /// users). Expiration: -1 never; -2 survey dependency, which includes the survey's dates, so
    /// the entry holds for the day it was saved; n > 0 after n seconds.
    /// </summary>
    public static class DbCache
    {
        /// <summary>
        /// Whether the shared entry under the key (of the context's survey or of none) is past its
        /// expiration. A missing entry is not expired.
        /// </summary>
        public static bool IsExpired(IContext context, string key)
        {
            object expired = QueryFactory.GetQuery().Scalar("SELECT COUNT(*) FROM [DbCache] WHERE [CacheKey]=@key AND [UserId]=0 AND [SurveyId] IN (0, @survey)" +
                " AND (([Expiration]=-2 AND [SavedAt]<CURDATE()) OR ([Expiration]>0 AND [SavedAt]<NOW() - INTERVAL [Expiration] SECOND))",
                new Dictionary<string, object> { { "@key", key }, { "@survey", context.Survey == null ? 0 : context.Survey.Id } });
            return expired != null && Convert.ToInt32(expired) > 0;
        }

        /// <summary>
        /// The data stored under the key, or "".
        /// </summary>
        public static string Retrieve(string key, int surveyId, int userId = 0)
        {
            object data = QueryFactory.GetQuery().Scalar("SELECT [Data] FROM [DbCache] WHERE [CacheKey]=@key AND [SurveyId]=@survey AND [UserId]=@user",
                Parameters(key, surveyId, userId));
            return data == null ? "" : data.ToString();
        }

        /// <summary>
        /// Stores the data under the key, replacing what was there (a new row).
        /// </summary>
        public static void Save(string key, string data, int surveyId, int userId = 0, int expiration = -1)
        {
            Dictionary<string, object> parameters = Parameters(key, surveyId, userId);
            parameters["@data"] = data;
            parameters["@expiration"] = expiration;
            QueryFactory.GetQuery().Execute("REPLACE INTO [DbCache] ([CacheKey], [SurveyId], [UserId], [Data], [Expiration], [SavedAt])" +
                " VALUES (@key, @survey, @user, @data, @expiration, NOW())", parameters);
        }

        /// <summary>
        /// Removes the entries under the key, of every user.
        /// </summary>
        public static void Remove(string key, int surveyId)
        {
            QueryFactory.GetQuery().Execute("DELETE FROM [DbCache] WHERE [CacheKey]=@key AND [SurveyId]=@survey", Parameters(key, surveyId, 0));
        }

        private static Dictionary<string, object> Parameters(string key, int surveyId, int userId)
        {
            return new Dictionary<string, object> { { "@key", key }, { "@survey", surveyId }, { "@user", userId } };
        }
    }
}
