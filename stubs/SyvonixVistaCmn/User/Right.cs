// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// A right of the Rights table: password rules and permissions. Permissions are a JSON
    /// object: a number per entity kind, and per section an object of accessible items.
    /// </summary>
    public class Right : IAuthorization
    {
        public static readonly ITableSchemaEntity Rights = new TableSchemaEntity("Rights", "right");

        public static class Permission
        {
            public const int None = (int)SyvonixVistaCmn.User.Permission.Avoid;
        }

        public enum Level
        {
            Default = 0,
            Diabled = 1,
            One = 2,
            Two = 3,
            Three = 4
        }

        public class Setting
        {
            public int MaxUnits { get; set; }
            public Level Level { get; set; }
        }

        private readonly Hashtable _permissions;

        public Right(IContext context, int id)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, Rights, id);
            Authentication = new Dictionary<string, Setting>
            {
                { "PasswordExpiration", new Setting { MaxUnits = row == null ? 0 : row.GetInt("PasswordExpiration") } },
                { "PasswordQuality", new Setting { Level = row == null ? Level.Default : (Level)row.GetInt("PasswordQuality") } }
            };
            _permissions = (row == null ? null : JSON.JsonDecode(row.GetString("Permissions")) as Hashtable) ?? new Hashtable();
        }

        public IDictionary<string, Setting> Authentication { get; private set; }

        public int GetPermission(string key)
        {
            object value = _permissions[key];
            return value is double ? Convert.ToInt32((double)value) : Permission.None;
        }

        public bool IsAccessible(string parentKey, string key)
        {
            Hashtable section = _permissions[parentKey] as Hashtable;
            object value = section == null ? null : section[key];
            return value is bool ? (bool)value : value is double && (double)value > 0;
        }
    }
}
