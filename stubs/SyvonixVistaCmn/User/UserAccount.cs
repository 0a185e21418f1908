// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Security.Cryptography;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.User
{
    /// <summary>
    /// A user over its row of the Users table. The password and the email are stored encrypted.
    /// </summary>
    public class UserAccount : IUser
    {
        private readonly DbObjectComposite _row;

        public UserAccount(DbObjectComposite row)
        {
            _row = row;
        }

        public int Id { get { return _row.Id; } }
        public string GUID { get { return _row.GetString("GUID"); } }
        public string AuthenticityToken { get { return _row.GetString(Table.Users.AuthenticityToken); } }
        public int GroupId { get { return _row.GetInt("GroupId"); } }
        public int RightId { get { return _row.GetInt("RightId"); } }
        public bool IsDisabled { get { return _row.GetBool("IsDisabled"); } }
        public bool IsDeleted { get { return _row.GetBool(Table.Users.IsDeleted); } }
        public double DateOfPasswordChange { get { return _row.GetDouble("DateOfPasswordChange"); } }
        public string LastSessionId { get { return _row.GetString("LastSessionId"); } }
        public double LastSessionActivity { get { return _row.GetDouble("LastSessionActivity"); } }
        public Exception LastException { get; private set; }

        public string Login
        {
            get { return _row.GetString(Table.Users.Login); }
            set { _row[Table.Users.Login] = value; }
        }

        public string Name
        {
            get { return _row.GetString(Table.Users.Name); }
            set { _row[Table.Users.Name] = value; }
        }

        public string Email
        {
            get { return new CryptographyEngine(CryptographyEngine.AlgorithmType.Rijndael).Decrypt(_row.GetString(Table.Users.Email)); }
            set { _row[Table.Users.Email] = UserFactory.EncryptUserInfo(value); }
        }

        public int LastSurveyId
        {
            get { return _row.GetInt("LastSurveyId"); }
            set { _row["LastSurveyId"] = value; }
        }

        public int DefaultSurveyId
        {
            get { return _row.GetInt("DefaultSurveyId"); }
            set { _row["DefaultSurveyId"] = value; }
        }

        public int LanguageId
        {
            get { return _row.GetInt("LanguageId"); }
            set { _row["LanguageId"] = value; }
        }

        public string UIPreferences
        {
            get { return _row.GetString("UIPreferences"); }
            set { _row["UIPreferences"] = value; }
        }

        public bool IsConcurrentSessionsDisabled()
        {
            return _row.GetBool("ConcurrentSessionsDisabled");
        }

        public void SaveLastSessionId(string sessionId)
        {
            _row["LastSessionId"] = sessionId;
            SaveLastSessionActivity();
        }

        public void SaveLastSessionActivity()
        {
            _row["LastSessionActivity"] = DateTime.Now.ToOADate();
            Save();
        }

        public void UpdateLastConnection()
        {
            _row["LastConnection"] = DateTime.Now.ToOADate();
            Save();
        }

        public bool SetPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                LastException = new Exception("error.incorrectPassword");
                return false;
            }
            _row[Table.Users.Password] = new CryptographyEngine(CryptographyEngine.AlgorithmType.Rijndael).Encrypt(password);
            _row["DateOfPasswordChange"] = DateTime.Now.ToOADate();
            return true;
        }

        public bool Save()
        {
            if (_row.Save())
            {
                return true;
            }
            LastException = _row.LastException;
            return false;
        }

        public string ToJSON()
        {
            Hashtable user = new Hashtable
            {
                { "id", Id },
                { "guid", GUID },
                { "login", Login },
                { "name", Name },
                { "email", Email },
                { "defaultSurvey", DefaultSurveyId },
                { "language", LanguageId },
                { "uiPreferences", UIPreferences }
            };
            return JSON.JsonEncode(user);
        }
    }
}
