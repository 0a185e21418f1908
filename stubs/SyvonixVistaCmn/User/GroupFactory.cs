// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.User
{
    public static class GroupFactory
    {
        public static readonly ITableSchemaEntity Groups = new TableSchemaEntity("Groups", "group");

        private class Group : IGroup
        {
            public int Id { get; set; }
            public double LicenceExpiration { get; set; }
        }

        /// <summary>
        /// The group of this id, or null.
        /// </summary>
        public static IGroup GetGroup(IContext context, int id)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, Groups, id);
            return row == null ? null : new Group { Id = row.Id, LicenceExpiration = row.GetDouble("LicenceExpiration") };
        }
    }
}
