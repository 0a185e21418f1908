// Stand-in for the missing SyvonixVistaCmn library.
using System.Text;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.Scripting
{
    /// <summary>
    /// Rewrites the spacing of a script, token by token (strings, question names and comments
    /// are kept as they are): Uglify keeps only the spaces that separate two words or numbers,
    /// Beautify puts one space between tokens, none inside brackets or before ; and ,.
    /// </summary>
    public class SyvonixScriptAdaptor : ISyvonixScriptAdapator
    {
        private readonly IContext _context;

        public SyvonixScriptAdaptor(IContext context)
        {
            _context = context;
        }

        public string Uglify(string script)
        {
            return Join(script, false);
        }

        public string Beautify(string script)
        {
            return Join(script, true);
        }

        private static string Join(string script, bool beautify)
        {
            StringBuilder text = new StringBuilder();
            ScriptToken previous = null;
            foreach (ScriptToken token in ScriptToken.Tokenize(script ?? string.Empty))
            {
                if (previous != null && previous.Kind != ScriptToken.eKind.Comment && (beautify
                    ? !"({".Contains(previous.Text) && !");},".Contains(token.Text)
                    : IsWordOrNumber(previous) && IsWordOrNumber(token)))
                {
                    text.Append(' ');
                }
                text.Append(token.Text);
                if (token.Kind == ScriptToken.eKind.Comment)
                {
                    text.Append('\n');
                }
                previous = token;
            }
            return text.ToString();
        }

        private static bool IsWordOrNumber(ScriptToken token)
        {
            return token.Kind == ScriptToken.eKind.Word || token.Kind == ScriptToken.eKind.Number;
        }
    }
}
