// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.DataAccessLayer
{
    public static class DbCache
    {
        public static bool IsExpired(IContext context, string key)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static string Retrieve(string key, int surveyId, int userId = 0)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static void Save(string key, string data, int surveyId, int userId = 0, int expiration = -1)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public static void Remove(string key, int surveyId)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }
    }
}
