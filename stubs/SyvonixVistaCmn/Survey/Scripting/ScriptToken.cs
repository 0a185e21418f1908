// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.Scripting
{
    /// <summary>
    /// A piece of a script: a number, a "string", a ^question^ (its shortcut, optionally followed
    /// by its key in brackets), a word (keyword), a symbol, a ' comment (to the end of the line),
    /// or an Error (a string or question name that does not close, to the end of the script).
    /// Start is 0-based.
    /// </summary>
    public class ScriptToken
    {
        public enum eKind
        {
            Number,
            String,
            Question,
            Word,
            Symbol,
            Comment,
            Error
        }

        public eKind Kind { get; private set; }
        public int Start { get; private set; }
        public string Text { get; private set; }

        public bool IsWord(string word)
        {
            return Kind == eKind.Word && string.Equals(Text, word, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == eKind.Symbol && Text == symbol;
        }

        /// <summary>
        /// The tokens of a script, whitespace left out.
        /// </summary>
        public static List<ScriptToken> Tokenize(string script)
        {
            List<ScriptToken> tokens = new List<ScriptToken>();
            int i = 0;
            while (i < script.Length)
            {
                char c = script[i];
                int end = i + 1;
                eKind kind = eKind.Symbol;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '\'')
                {
                    kind = eKind.Comment;
                    end = script.IndexOfAny(new[] { '\r', '\n' }, i);
                    end = end < 0 ? script.Length : end;
                }
                else if (c == '"' || c == '^')
                {
                    end = script.IndexOf(c, i + 1) + 1;
                    kind = end == 0 ? eKind.Error : c == '"' ? eKind.String : eKind.Question;
                    end = end == 0 ? script.Length : end;
                }
                else if (char.IsDigit(c) || char.IsLetter(c) || c == '_')
                {
                    kind = char.IsDigit(c) ? eKind.Number : eKind.Word;
                    while (end < script.Length && (char.IsLetterOrDigit(script[end]) || script[end] == '_' || (kind == eKind.Number && script[end] == '.')))
                    {
                        end++;
                    }
                }
                else if (end < script.Length && (c == '<' || c == '>') && (script[end] == '=' || (c == '<' && script[end] == '>')))
                {
                    end++;
                }
                tokens.Add(new ScriptToken { Kind = kind, Start = i, Text = script.Substring(i, end - i) });
                i = end;
            }
            return tokens;
        }
    }
}
