// Stand-in for the missing SyvonixVistaCmn library.
using System.Text;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// Minifies JSON (or JSON-like JavaScript) text: drops comments and the white space outside
    /// string literals, keeping one space only where two words would otherwise run together.
    /// </summary>
    public static class JSONFormatter
    {
        public static string Uglify(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            var result = new StringBuilder(text.Length);
            int i = 0;
            if (text[0] == '\uFEFF')
            {
                i = 1;
            }
            bool pendingSpace = false;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '"' || c == '\'' || c == '`')
                {
                    FlushSpace(result, ref pendingSpace, c);
                    int end = FindStringEnd(text, i);
                    result.Append(text, i, end - i);
                    i = end;
                    continue;
                }
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i < text.Length && text[i] != '\n' && text[i] != '\r')
                    {
                        i++;
                    }
                    pendingSpace = true;
                    continue;
                }
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 2;
                    pendingSpace = true;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    pendingSpace = true;
                    i++;
                    continue;
                }
                FlushSpace(result, ref pendingSpace, c);
                result.Append(c);
                i++;
            }
            return result.ToString();
        }

        private static void FlushSpace(StringBuilder result, ref bool pendingSpace, char next)
        {
            if (pendingSpace && result.Length > 0)
            {
                char previous = result[result.Length - 1];
                bool words = IsWordChar(previous) && IsWordChar(next);
                bool operators = (previous == '+' || previous == '-') && previous == next;
                if (words || operators)
                {
                    result.Append(' ');
                }
            }
            pendingSpace = false;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.' || c > 127;
        }

        private static int FindStringEnd(string text, int start)
        {
            char quote = text[start];
            int i = start + 1;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\\')
                {
                    i += 2;
                    continue;
                }
                i++;
                if (c == quote)
                {
                    return i;
                }
            }
            return text.Length;
        }
    }
}
