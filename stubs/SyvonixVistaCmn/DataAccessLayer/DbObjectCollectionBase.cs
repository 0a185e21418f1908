// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.DataAccessLayer
{
    public static class DbObjectCollectionBase
    {
        /// <summary>
        /// A checksum of the rows the user sees in the table (its own and those shared with it).
        /// </summary>
        public static string GetSharedCollectionCheckSum(ITableSchemaEntity schema, IContext context, bool withoutSurvey)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }
    }
}
