// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.DataAccessLayer
{
    public static class DbObjectCollectionBase
    {
        private static readonly ConcurrentDictionary<string, string> RowExpressions = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// A checksum of the rows the user sees in the table (its own and those shared with it,
        /// of the context's survey unless withoutSurvey) and of the table's sharings, for this
        /// user. Works on any table of DbEntity rows.
        /// </summary>
        public static string GetSharedCollectionCheckSum(ITableSchemaEntity schema, IContext context, bool withoutSurvey)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } };
            string visible = DbEntity.VisibleCondition(context, schema, withoutSurvey ? "1=1" : "[SurveyId]=@survey", parameters);
            List<(string, string)> sets = new List<(string, string)> { (schema.TableName, visible), ("Sharings", "[EntityType]=@entityType") };
            if (schema.TableName == Schemas.Table.SubPopulations.TableName)
            {
                // The list holds the session's temporary sub-populations too.
                parameters["@session"] = context.SessionId;
                sets.Add((SubPopulation.Temporary.TableName, "[SessionId]=@session"));
            }
            return GetCheckSum(context.User == null ? "0" : context.User.Id.ToString(), parameters, sets.ToArray());
        }

        /// <summary>
        /// MD5 of the salt and, for each table, the number of rows that meet its condition and a
        /// digest of every column of each of them: any insert, update or delete among these rows
        /// changes it. "" on failure.
        /// </summary>
        public static string GetCheckSum(string salt, IDictionary<string, object> parameters, params (string Table, string Where)[] sets)
        {
            parameters["@salt"] = salt;
            string sums = string.Join(", ", sets.Select(set => "(SELECT CONCAT(COUNT(*), ':', BIT_XOR(CAST(CONV(LEFT(MD5(" +
                RowExpressions.GetOrAdd(set.Table, RowExpression) + "), 16), 16, 10) AS UNSIGNED))) FROM [" + set.Table + "] WHERE " + set.Where + ")"));
            object sum = QueryFactory.GetQuery().Scalar("SELECT MD5(CONCAT_WS('|', @salt, " + sums + "))", parameters);
            return sum == null ? "" : sum.ToString();
        }

        /// <summary>
        /// All columns of a row of the table, quoted and joined (QUOTE keeps NULL apart from text).
        /// </summary>
        private static string RowExpression(string table)
        {
            List<string> columns = new List<string>();
            using (var reader = QueryFactory.GetQuery().GetReader("SELECT [COLUMN_NAME] FROM information_schema.[COLUMNS] WHERE [TABLE_SCHEMA]=DATABASE()" +
                " AND [TABLE_NAME]=@table ORDER BY [ORDINAL_POSITION]", new Dictionary<string, object> { { "@table", table } }))
            {
                while (reader != null && reader.Read())
                {
                    columns.Add("QUOTE([" + reader.GetString(0) + "])");
                }
            }
            return "CONCAT_WS(',', " + string.Join(", ", columns) + ")";
        }
    }
}
