// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Security.Cryptography;

namespace SyvonixVistaCmn.User
{
    public static class UserFactory
    {
        public static IUser GetUser(IContext context, int id)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, Table.Users, id);
            return row == null ? null : new UserAccount(row);
        }

        public static IUser GetUser(IContext context, IDbObject values)
        {
            DbObjectComposite row = values as DbObjectComposite;
            return row == null ? null : new UserAccount(row);
        }

        public static IUser FindByAuthenticityToken(IContext context, string authenticityToken)
        {
            return Find(context, Table.Users.AuthenticityToken, authenticityToken);
        }

        /// <summary>
        /// The user whose login is the Windows account name.
        /// </summary>
        public static IUser FindBySAMAccountName(IContext context, string samAccountName)
        {
            return Find(context, Table.Users.Login, samAccountName);
        }

        /// <summary>
        /// Personal data (the email) is stored encrypted; lookups compare the encrypted form.
        /// </summary>
        public static string EncryptUserInfo(string value)
        {
            return new CryptographyEngine(CryptographyEngine.AlgorithmType.Rijndael).Encrypt(value ?? string.Empty);
        }

        public static IUserContactCollection GetUserContactCollection(IContext context)
        {
            return new UserContactCollection(context);
        }

        private static IUser Find(IContext context, string column, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, Table.Users, "[" + column + "]=@value", new Dictionary<string, object> { { "@value", value } }).FirstOrDefault();
            return row == null ? null : new UserAccount(row);
        }
    }
}
