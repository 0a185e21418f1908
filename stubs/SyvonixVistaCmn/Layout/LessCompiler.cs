// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SyvonixVistaCmn.Layout
{
    /// <summary>
    /// Compiles a small LESS subset to CSS scoped under a root selector: comments are dropped,
    /// variables (@name: value;) are substituted, nested rules are flattened (with & for the
    /// parent selector), every rule is put under the root, and declarations outside any rule
    /// apply to the root itself. Variables defined in a rule are seen only inside it.
    /// </summary>
    public static class LessCompiler
    {
        public static string Compile(string less, string root)
        {
            string text = Regex.Replace(less ?? string.Empty, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);
            text = Regex.Replace(text, @"(^|[\s;{}])//[^\n]*", "$1");
            StringBuilder css = new StringBuilder();
            int position = 0;
            Block(text, ref position, new List<string> { root }, new Dictionary<string, string>(), css);
            return css.ToString();
        }

        /// <summary>
        /// Reads the declarations and rules up to the closing brace, writes the rule of the
        /// selectors, then the nested ones.
        /// </summary>
        private static void Block(string text, ref int position, List<string> selectors, Dictionary<string, string> variables, StringBuilder css)
        {
            StringBuilder declarations = new StringBuilder();
            StringBuilder nested = new StringBuilder();
            int start = position;
            while (position < text.Length)
            {
                char c = text[position++];
                if (c == '{')
                {
                    string selector = Substitute(text.Substring(start, position - 1 - start), variables);
                    List<string> children = selector.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).SelectMany(child =>
                        selectors.Select(parent => child.Contains("&") ? child.Replace("&", parent) : parent + " " + child)).ToList();
                    Block(text, ref position, children, new Dictionary<string, string>(variables), nested);
                    start = position;
                }
                else if (c == ';' || c == '}')
                {
                    Statement(text.Substring(start, position - 1 - start).Trim(), variables, declarations);
                    start = position;
                    if (c == '}')
                    {
                        break;
                    }
                }
            }
            Statement(position >= text.Length ? text.Substring(start).Trim() : string.Empty, variables, declarations);
            if (declarations.Length > 0)
            {
                css.Append(string.Join(", ", selectors)).Append(" {").Append(declarations).Append(" }\n");
            }
            css.Append(nested);
        }

        private static void Statement(string statement, Dictionary<string, string> variables, StringBuilder declarations)
        {
            int colon = statement.IndexOf(':');
            if (colon <= 0)
            {
                return;
            }
            string name = statement.Substring(0, colon).Trim();
            string value = Substitute(statement.Substring(colon + 1).Trim(), variables);
            if (name.StartsWith("@"))
            {
                variables[name] = value;
            }
            else
            {
                declarations.Append(' ').Append(name).Append(": ").Append(value).Append(';');
            }
        }

        private static string Substitute(string value, Dictionary<string, string> variables)
        {
            return Regex.Replace(value, @"@\{?([\w-]+)\}?", m =>
            {
                string replacement;
                return variables.TryGetValue("@" + m.Groups[1].Value, out replacement) ? replacement : m.Value;
            });
        }
    }
}
