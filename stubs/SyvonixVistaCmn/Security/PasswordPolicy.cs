// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Security
{
    /// <summary>
    /// Grades a password by its length and by how many character classes it uses (lower case,
    /// upper case, digits, other characters).
    /// </summary>
    public static class PasswordPolicy
    {
        public enum eQualityLevel
        {
            Poor = 0,
            Mediocre = 1,
            Good = 2,
            Great = 3
        }

        public static eQualityLevel GetQualityLevel(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return eQualityLevel.Poor;
            }
            bool lower = false;
            bool upper = false;
            bool digit = false;
            bool other = false;
            foreach (char c in password)
            {
                if (char.IsLower(c))
                {
                    lower = true;
                }
                else if (char.IsUpper(c))
                {
                    upper = true;
                }
                else if (char.IsDigit(c))
                {
                    digit = true;
                }
                else
                {
                    other = true;
                }
            }
            int classes = (lower ? 1 : 0) + (upper ? 1 : 0) + (digit ? 1 : 0) + (other ? 1 : 0);
            int length = password.Length;
            if ((length >= 12 && classes >= 3) || (length >= 10 && classes == 4))
            {
                return eQualityLevel.Great;
            }
            if (length >= 8 && classes >= 3)
            {
                return eQualityLevel.Good;
            }
            if (length >= 6 && classes >= 2)
            {
                return eQualityLevel.Mediocre;
            }
            return eQualityLevel.Poor;
        }
    }
}
