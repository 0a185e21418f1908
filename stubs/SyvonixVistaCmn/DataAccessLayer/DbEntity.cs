// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.DataAccessLayer
{
    /// <summary>
    /// The common part of the stored entities (sub-populations, profiles, tab styles, portfolios,
    /// ...): a row with Id, Name, SurveyId, CreatedBy and IsDeleted columns, saved and deleted
    /// through DbObjectComposite, and shared with contacts.
    /// </summary>
    public abstract class DbEntity : IDbObjectSharing
    {
        protected DbEntity(DbObjectComposite row)
        {
            Row = row;
        }

        protected DbObjectComposite Row { get; set; }

        public IContext Context { get { return Row.Context; } }
        public ITableSchemaEntity Schema { get { return Row.Schema; } }
        public int Id { get { return Row.Id; } }
        public bool IsDeleted { get { return Row.GetBool(Row.Schema.IsDeleted); } }
        public int CreatedBy { get { return Row.GetInt("CreatedBy"); } }
        public Exception LastException { get; protected set; }

        public string Name
        {
            get { return Row.GetString(Row.Schema.Name); }
            set { Row[Row.Schema.Name] = value; }
        }

        public int SurveyId
        {
            get { return Row.GetInt("SurveyId"); }
            set { Row["SurveyId"] = value; }
        }

        /// <summary>
        /// Inserts a new row (created by the context's user) or updates it.
        /// </summary>
        public virtual bool Save()
        {
            if (Id == 0 && Row["CreatedBy"] == null && Context != null && Context.User != null)
            {
                Row["CreatedBy"] = Context.User.Id;
            }
            bool isNew = Id == 0;
            if (!Row.Save())
            {
                return Fail(Row.LastException);
            }
            if (isNew && Context != null)
            {
                AddDefaultSharings();
            }
            return true;
        }

        /// <summary>
        /// Marks the row deleted.
        /// </summary>
        public virtual bool Delete()
        {
            return Row.Delete() || Fail(Row.LastException);
        }

        /// <summary>
        /// The row's values, to keep a copy of the item inside another (see
        /// DbObjectComposite.FromSnapshot).
        /// </summary>
        public virtual Hashtable ToSnapshot()
        {
            Hashtable values = new Hashtable();
            foreach (string column in Row.Columns)
            {
                values[column] = Row[column];
            }
            return values;
        }

        /// <summary>
        /// The item's sharings, with each contact's GUID and name.
        /// </summary>
        public virtual IUserSharingCollection GetSharings()
        {
            Dictionary<string, object> parameters = SharingParameters();
            parameters["@user"] = (int)UserEntityType.User;
            parameters["@groupUsers"] = (int)UserEntityType.GroupUsers;
            parameters["@company"] = (int)UserEntityType.CustomerUsers;
            List<DbObjectComposite> rows = DbObjectComposite.Select(Context, Schema,
                "SELECT s.[ContactType], s.[ContactId], s.[Permission], s.[Resharing], COALESCE(u.[GUID], g.[GUID], c.[GUID], '') AS [GUID]," +
                " COALESCE(u.[Name], g.[Name], c.[Name], '') AS [Name] FROM [Sharings] s" +
                " LEFT JOIN [Users] u ON s.[ContactType]=@user AND u.[Id]=s.[ContactId]" +
                " LEFT JOIN [Groups] g ON s.[ContactType]=@groupUsers AND g.[Id]=s.[ContactId]" +
                " LEFT JOIN [Companies] c ON s.[ContactType]=@company AND c.[Id]=s.[ContactId]" +
                " WHERE s.[EntityType]=@entityType AND s.[EntityId]=@entityId ORDER BY s.[Id]", parameters);
            UserSharingCollection sharings = new UserSharingCollection();
            sharings.AddRange(rows.Select(row => new UserSharing
            {
                UserEntityType = (UserEntityType)row.GetInt("ContactType"),
                ContactId = row.GetInt("ContactId"),
                Permission = row.GetInt("Permission"),
                ResharingPermission = row.GetInt("Resharing"),
                ContactGUID = row.GetString("GUID"),
                ContactName = row.GetString("Name")
            }));
            return sharings;
        }

        /// <summary>
        /// Shares the item with each contact of the list, replacing an earlier sharing with it.
        /// </summary>
        public virtual bool SaveSharing(IUserSharingBaseCollection sharings)
        {
            return WriteSharings(sharings, true);
        }

        public virtual bool DeleteSharing(IUserSharingBaseCollection sharings)
        {
            return WriteSharings(sharings, false);
        }

        /// <summary>
        /// The rows of the table the user sees: not deleted, created by the user or shared with
        /// it (any permission), and matching the condition.
        /// </summary>
        public static List<DbObjectComposite> LoadVisible(IContext context, ITableSchemaEntity schema, string where = "1=1", Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            return DbObjectComposite.LoadWhere(context, schema, VisibleCondition(context, schema, where, parameters), parameters);
        }

        /// <summary>
        /// The condition of LoadVisible; adds its parameters.
        /// </summary>
        public static string VisibleCondition(IContext context, ITableSchemaEntity schema, string where, IDictionary<string, object> parameters)
        {
            parameters["@me"] = context.User == null ? 0 : context.User.Id;
            parameters["@entityType"] = schema.InternalEntityName;
            parameters["@nothing"] = (int)UserSharingPermission.Nothing;
            string shared = context.User == null ? "0=1" : UserSharingFactory.SharedWithUser(context.User, parameters);
            return "[" + schema.IsDeleted + "]=0 AND ([CreatedBy]=@me OR [" + schema.Id +
                "] IN (SELECT [EntityId] FROM [Sharings] WHERE [EntityType]=@entityType AND [Permission]>@nothing AND " + shared + ")) AND (" + where + ")";
        }

        /// <summary>
        /// Deletes the sharing of the item with each contact of the list, then inserts the new
        /// one when adding.
        /// </summary>
        private bool WriteSharings(IUserSharingBaseCollection sharings, bool add)
        {
            Dictionary<string, object> parameters = SharingParameters();
            StringBuilder sql = new StringBuilder();
            int i = 0;
            foreach (UserSharing sharing in (UserSharingCollection)sharings)
            {
                sql.AppendFormat("DELETE FROM [Sharings] WHERE [EntityType]=@entityType AND [EntityId]=@entityId AND [ContactType]=@type{0} AND [ContactId]=@contact{0};", i);
                if (add)
                {
                    sql.AppendFormat(" INSERT INTO [Sharings] ([EntityType], [EntityId], [ContactType], [ContactId], [Permission], [Resharing])" +
                        " VALUES (@entityType, @entityId, @type{0}, @contact{0}, @permission{0}, @resharing{0});", i);
                }
                parameters["@type" + i] = (int)sharing.UserEntityType;
                parameters["@contact" + i] = sharing.ContactId;
                parameters["@permission" + i] = sharing.Permission;
                parameters["@resharing" + i] = sharing.ResharingPermission;
                i++;
            }
            if (i == 0)
            {
                return true;
            }
            Query query = QueryFactory.GetQuery();
            return query.Execute(sql.ToString(), parameters) >= 0 || Fail(new Exception("error.cannotSaveSharing", query.LastException));
        }

        /// <summary>
        /// Gives a new item the default sharings of its creator for the item's survey (or the
        /// current one).
        /// </summary>
        private void AddDefaultSharings()
        {
            int surveyId = SurveyId != 0 ? SurveyId : Context.Survey == null ? 0 : Context.Survey.Id;
            Dictionary<string, object> parameters = SharingParameters();
            parameters["@user"] = CreatedBy;
            parameters["@survey"] = surveyId;
            QueryFactory.GetQuery().Execute("INSERT INTO [Sharings] ([EntityType], [EntityId], [ContactType], [ContactId], [Permission], [Resharing])" +
                " SELECT @entityType, @entityId, [ContactType], [ContactId], [Permission], [Resharing] FROM [DefaultSharings]" +
                " WHERE [UserId]=@user AND [SurveyId]=@survey", parameters);
        }

        private Dictionary<string, object> SharingParameters()
        {
            return new Dictionary<string, object> { { "@entityType", Schema.InternalEntityName }, { "@entityId", Id } };
        }

        protected bool Fail(Exception exception)
        {
            LastException = exception;
            return false;
        }

        protected bool Fail(string message)
        {
            return Fail(new Exception(message));
        }
    }
}
