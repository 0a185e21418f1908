// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// A row read from a reader, or a new row. Save() inserts it (Id 0) or updates it; Delete()
    /// marks it deleted. Both return false and set LastException (an error.* message) on failure.
    /// </summary>
    public class DbObjectComposite : IDbObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DbObjectComposite(IContext context, ITableSchemaEntity schema)
        {
            Context = context;
            Schema = schema;
        }

        public DbObjectComposite(IContext context, ITableSchemaEntity schema, IDataReader reader) : this(context, schema)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                _values[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            }
        }

        public IContext Context { get; private set; }
        public ITableSchemaEntity Schema { get; private set; }
        public Exception LastException { get; private set; }

        public int Id
        {
            get { return GetInt(Schema.Id); }
        }

        public IEnumerable<string> Columns
        {
            get { return _values.Keys; }
        }

        public object this[string column]
        {
            get
            {
                object value;
                return _values.TryGetValue(column, out value) ? value : null;
            }
            set { _values[column] = value; }
        }

        public int GetInt(string column)
        {
            object value = this[column];
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public double GetDouble(string column)
        {
            object value = this[column];
            return value == null ? 0.0 : Convert.ToDouble(value);
        }

        public bool GetBool(string column)
        {
            object value = this[column];
            return value != null && Convert.ToInt32(value) != 0;
        }

        public string GetString(string column)
        {
            object value = this[column];
            return value == null ? string.Empty : Convert.ToString(value);
        }

        public bool Save()
        {
            // A new row leaves out the columns without a value, so that they take their defaults.
            List<string> columns = _values.Keys.Where(c => !string.Equals(c, Schema.Id, StringComparison.OrdinalIgnoreCase)
                && (Id != 0 || _values[c] != null)).ToList();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < columns.Count; i++)
            {
                parameters["@p" + i] = _values[columns[i]];
            }
            Query query = QueryFactory.GetQuery();
            if (Id == 0)
            {
                string sql = "INSERT INTO [" + Schema.TableName + "] (" + string.Join(", ", columns.Select(c => "[" + c + "]")) +
                    ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + "); SELECT LAST_INSERT_ID();";
                object id = query.Scalar(sql, parameters);
                if (id == null)
                {
                    return Fail("error.cannotSave", query);
                }
                _values[Schema.Id] = Convert.ToInt32(id);
                return true;
            }
            parameters["@id"] = Id;
            string update = "UPDATE [" + Schema.TableName + "] SET " + string.Join(", ", columns.Select((c, i) => "[" + c + "]=@p" + i)) +
                " WHERE [" + Schema.Id + "]=@id";
            return query.Execute(update, parameters) >= 0 || Fail("error.cannotSave", query);
        }

        public bool Delete()
        {
            if (Id == 0)
            {
                LastException = new Exception("error.cannotDelete");
                return false;
            }
            _values[Schema.IsDeleted] = 1;
            Query query = QueryFactory.GetQuery();
            string sql = "UPDATE [" + Schema.TableName + "] SET [" + Schema.IsDeleted + "]=1 WHERE [" + Schema.Id + "]=@id";
            return query.Execute(sql, new Dictionary<string, object> { { "@id", Id } }) >= 0 || Fail("error.cannotDelete", query);
        }

        /// <summary>
        /// Reads the row of the table with this id, or null.
        /// </summary>
        public static DbObjectComposite Load(IContext context, ITableSchemaEntity schema, int id)
        {
            return LoadWhere(context, schema, "[" + schema.Id + "]=@id", new Dictionary<string, object> { { "@id", id } }).FirstOrDefault();
        }

        /// <summary>
        /// A row holding the values of a snapshot (DbEntity.ToSnapshot), to rebuild an item kept
        /// inside another.
        /// </summary>
        public static DbObjectComposite FromSnapshot(IContext context, ITableSchemaEntity schema, object snapshot)
        {
            DbObjectComposite row = new DbObjectComposite(context, schema);
            foreach (DictionaryEntry value in snapshot as IDictionary ?? new Hashtable())
            {
                row[(string)value.Key] = value.Value;
            }
            return row;
        }

        /// <summary>
        /// Reads the rows of the table that match the condition.
        /// </summary>
        public static List<DbObjectComposite> LoadWhere(IContext context, ITableSchemaEntity schema, string where, IDictionary<string, object> parameters)
        {
            return Select(context, schema, "SELECT * FROM [" + schema.TableName + "] WHERE " + where, parameters);
        }

        /// <summary>
        /// Reads the rows a query gives (empty on failure).
        /// </summary>
        public static List<DbObjectComposite> Select(IContext context, ITableSchemaEntity schema, string sql, IDictionary<string, object> parameters)
        {
            List<DbObjectComposite> rows = new List<DbObjectComposite>();
            IDataReader reader = QueryFactory.GetQuery().GetReader(sql, parameters);
            if (reader == null)
            {
                return rows;
            }
            using (reader)
            {
                while (reader.Read())
                {
                    rows.Add(new DbObjectComposite(context, schema, reader));
                }
            }
            return rows;
        }

        private bool Fail(string message, Query query)
        {
            LastException = new Exception(message, query.LastException);
            return false;
        }
    }
}
