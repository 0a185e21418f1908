// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Assets
{
    public static class ResourceFactory
    {
        /// <summary>
        /// A new resource with a GUID of its own.
        /// </summary>
        public static IResource GetResource(IContext context)
        {
            DbObjectComposite row = new DbObjectComposite(context, Table.Resources);
            row["GUID"] = Guid.NewGuid().ToString();
            return new Resource(row);
        }

        /// <summary>
        /// The resource of this id (deleted or not), or null.
        /// </summary>
        public static IResource GetResource(IContext context, int id)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, Table.Resources, id);
            return row == null ? null : new Resource(row);
        }

        public static IResource GetResource(IContext context, string guid)
        {
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, Table.Resources, "[GUID]=@guid", new Dictionary<string, object> { { "@guid", guid } }).FirstOrDefault();
            return row == null ? null : new Resource(row);
        }

        public static IResourceCollection GetCollection(IContext context)
        {
            return new ResourceCollection(DbEntity.LoadVisible(context, Table.Resources).Select(row => new Resource(row)).ToList());
        }
    }
}
