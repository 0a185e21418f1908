// Stand-in for the missing SyvonixVistaCmn library.
using System;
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

        protected DbObjectComposite Row { get; private set; }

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
            return Row.Save() || Fail(Row.LastException);
        }

        /// <summary>
        /// Marks the row deleted.
        /// </summary>
        public virtual bool Delete()
        {
            return Row.Delete() || Fail(Row.LastException);
        }

        public virtual IUserSharingCollection GetSharings()
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public virtual bool SaveSharing(IUserSharingBaseCollection sharings)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public virtual bool DeleteSharing(IUserSharingBaseCollection sharings)
        {
            throw new NotImplementedException("Resources and sharing");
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
