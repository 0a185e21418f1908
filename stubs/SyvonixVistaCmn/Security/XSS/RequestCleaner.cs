// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SyvonixVistaCmn.Security.XSS
{
    /// <summary>
    /// Removes script-capable HTML from a string: script-like elements with their content,
    /// embedding tags, event-handler attributes and script URLs. Plain text and harmless markup
    /// are returned unchanged (a string without '&lt;' is never modified).
    /// </summary>
    public static class RequestCleaner
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline;

        private static readonly Regex ElementsWithContent = new Regex(
            @"<\s*(script|style|iframe|object|applet|noscript|xml|template)\b[^>]*>.*?<\s*/\s*\1\s*>", Options);

        private static readonly Regex DangerousTags = new Regex(
            @"<\s*/?\s*(script|style|iframe|frame|frameset|object|embed|applet|noscript|xml|template|meta|link|base|form|svg|math|import)\b[^>]*>?", Options);

        private static readonly Regex Tag = new Regex(@"<\s*[a-zA-Z][^>]*>", Options);

        private static readonly Regex Attribute = new Regex(
            @"([\s/""'])([^\s/>=""']+)(\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+))?", Options);

        public static string Clean(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('<') < 0)
            {
                return text;
            }
            string current = text;
            for (int pass = 0; pass < 10; pass++)
            {
                string next = ElementsWithContent.Replace(current, string.Empty);
                next = DangerousTags.Replace(next, string.Empty);
                next = Tag.Replace(next, CleanTag);
                if (next == current)
                {
                    break;
                }
                current = next;
            }
            return current;
        }

        private static string CleanTag(Match tag)
        {
            return Attribute.Replace(tag.Value, CleanAttribute);
        }

        private static string CleanAttribute(Match attribute)
        {
            string name = attribute.Groups[2].Value.ToLowerInvariant();
            if (name.StartsWith("on", StringComparison.Ordinal) && name.Length > 2)
            {
                return attribute.Groups[1].Value;
            }
            if (!attribute.Groups[4].Success)
            {
                return attribute.Value;
            }
            string value = attribute.Groups[4].Value.Trim('"', '\'');
            string normalized = Normalize(HttpUtility.HtmlDecode(value));
            if (normalized.Contains("javascript:") || normalized.Contains("vbscript:") || normalized.Contains("livescript:")
                || normalized.Contains("expression(") || normalized.StartsWith("data:text/html", StringComparison.Ordinal)
                || (name == "style" && normalized.Contains("url(") && normalized.Contains("script")))
            {
                return attribute.Groups[1].Value;
            }
            return attribute.Value;
        }

        private static string Normalize(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                {
                    builder.Append(char.ToLowerInvariant(c));
                }
            }
            return builder.ToString().Replace("/**/", string.Empty).Replace("\\", string.Empty);
        }
    }
}
