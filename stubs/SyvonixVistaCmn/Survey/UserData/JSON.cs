// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// JSON reader and writer. Decoding gives Hashtable (objects), ArrayList (arrays), double
    /// (every number), string, bool or null, and null for malformed text.
    /// </summary>
    public static class JSON
    {
        private const int MaxDepth = 512;

        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            var parser = new Parser(json);
            object value;
            if (!parser.TryParseDocument(out value))
            {
                return null;
            }
            return value;
        }

        public static string JsonEncode(object value)
        {
            var builder = new StringBuilder();
            WriteValue(builder, value, 0);
            return builder.ToString();
        }

        internal static string EncodeString(string value)
        {
            var builder = new StringBuilder(value.Length + 2);
            WriteString(builder, value);
            return builder.ToString();
        }

        internal static string EncodeNumber(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return "null";
            }
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static void WriteValue(StringBuilder builder, object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("JSON nesting is too deep.");
            }
            if (value == null || value is DBNull)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is Enum)
            {
                builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is double || value is float)
            {
                builder.Append(EncodeNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
            }
            else if (value is decimal)
            {
                builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is int || value is long || value is short || value is byte
                || value is sbyte || value is uint || value is ulong || value is ushort)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                WriteString(builder, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            }
            else if (value is JSONBuilder)
            {
                builder.Append(value.ToString());
            }
            else if (value is IJSONTransformable)
            {
                string json = ((IJSONTransformable)value).ToJSON();
                builder.Append(string.IsNullOrEmpty(json) ? "null" : json);
            }
            else if (value is IDictionary)
            {
                var dictionary = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    builder.Append(':');
                    WriteValue(builder, entry.Value, depth + 1);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteValue(builder, item, depth + 1);
                }
                builder.Append(']');
            }
            else
            {
                WriteString(builder, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private static void WriteString(StringBuilder builder, string value)
        {
            builder.Append('"');
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\b':
                        builder.Append("\\b");
                        break;
                    case '\f':
                        builder.Append("\\f");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    case '/':
                        // "</script>" must not close a script block that embeds the JSON.
                        builder.Append(i > 0 && value[i - 1] == '<' ? "\\/" : "/");
                        break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        private sealed class Parser
        {
            private readonly string _text;
            private int _position;

            public Parser(string text)
            {
                _text = text;
            }

            public bool TryParseDocument(out object value)
            {
                SkipWhiteSpace();
                if (!TryParseValue(0, out value))
                {
                    return false;
                }
                SkipWhiteSpace();
                return _position == _text.Length;
            }

            private bool TryParseValue(int depth, out object value)
            {
                value = null;
                if (depth > MaxDepth || _position >= _text.Length)
                {
                    return false;
                }
                char c = _text[_position];
                switch (c)
                {
                    case '{':
                        return TryParseObject(depth, out value);
                    case '[':
                        return TryParseArray(depth, out value);
                    case '"':
                        string text;
                        bool ok = TryParseString(out text);
                        value = text;
                        return ok;
                    case 't':
                        value = true;
                        return TryLiteral("true");
                    case 'f':
                        value = false;
                        return TryLiteral("false");
                    case 'n':
                        value = null;
                        return TryLiteral("null");
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            double number;
                            bool parsed = TryParseNumber(out number);
                            value = number;
                            return parsed;
                        }
                        return false;
                }
            }

            private bool TryParseObject(int depth, out object value)
            {
                value = null;
                var result = new Hashtable();
                _position++;
                SkipWhiteSpace();
                if (Peek() == '}')
                {
                    _position++;
                    value = result;
                    return true;
                }
                while (true)
                {
                    SkipWhiteSpace();
                    if (Peek() != '"')
                    {
                        return false;
                    }
                    string key;
                    if (!TryParseString(out key))
                    {
                        return false;
                    }
                    SkipWhiteSpace();
                    if (Peek() != ':')
                    {
                        return false;
                    }
                    _position++;
                    SkipWhiteSpace();
                    object item;
                    if (!TryParseValue(depth + 1, out item))
                    {
                        return false;
                    }
                    result[key] = item;
                    SkipWhiteSpace();
                    char c = Peek();
                    _position++;
                    if (c == '}')
                    {
                        value = result;
                        return true;
                    }
                    if (c != ',')
                    {
                        return false;
                    }
                }
            }

            private bool TryParseArray(int depth, out object value)
            {
                value = null;
                var result = new ArrayList();
                _position++;
                SkipWhiteSpace();
                if (Peek() == ']')
                {
                    _position++;
                    value = result;
                    return true;
                }
                while (true)
                {
                    SkipWhiteSpace();
                    object item;
                    if (!TryParseValue(depth + 1, out item))
                    {
                        return false;
                    }
                    result.Add(item);
                    SkipWhiteSpace();
                    char c = Peek();
                    _position++;
                    if (c == ']')
                    {
                        value = result;
                        return true;
                    }
                    if (c != ',')
                    {
                        return false;
                    }
                }
            }

            private bool TryParseString(out string value)
            {
                value = null;
                var builder = new StringBuilder();
                _position++;
                while (_position < _text.Length)
                {
                    char c = _text[_position++];
                    if (c == '"')
                    {
                        value = builder.ToString();
                        return true;
                    }
                    if (c < ' ')
                    {
                        return false;
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (_position >= _text.Length)
                    {
                        return false;
                    }
                    char escape = _text[_position++];
                    switch (escape)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            builder.Append(escape);
                            break;
                        case 'b':
                            builder.Append('\b');
                            break;
                        case 'f':
                            builder.Append('\f');
                            break;
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 'r':
                            builder.Append('\r');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'u':
                            int code;
                            if (_position + 4 > _text.Length
                                || !int.TryParse(_text.Substring(_position, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                return false;
                            }
                            builder.Append((char)code);
                            _position += 4;
                            break;
                        default:
                            return false;
                    }
                }
                return false;
            }

            private bool TryParseNumber(out double value)
            {
                value = 0;
                int start = _position;
                if (Peek() == '-')
                {
                    _position++;
                }
                if (Peek() == '0')
                {
                    _position++;
                }
                else if (!SkipDigits())
                {
                    return false;
                }
                if (Peek() == '.')
                {
                    _position++;
                    if (!SkipDigits())
                    {
                        return false;
                    }
                }
                if (Peek() == 'e' || Peek() == 'E')
                {
                    _position++;
                    if (Peek() == '+' || Peek() == '-')
                    {
                        _position++;
                    }
                    if (!SkipDigits())
                    {
                        return false;
                    }
                }
                return double.TryParse(_text.Substring(start, _position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }

            private bool SkipDigits()
            {
                int start = _position;
                while (_position < _text.Length && _text[_position] >= '0' && _text[_position] <= '9')
                {
                    _position++;
                }
                return _position > start;
            }

            private bool TryLiteral(string literal)
            {
                if (string.CompareOrdinal(_text, _position, literal, 0, literal.Length) != 0)
                {
                    return false;
                }
                _position += literal.Length;
                return true;
            }

            private char Peek()
            {
                return _position < _text.Length ? _text[_position] : '\0';
            }

            private void SkipWhiteSpace()
            {
                while (_position < _text.Length)
                {
                    char c = _text[_position];
                    if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
                    {
                        break;
                    }
                    _position++;
                }
            }
        }
    }
}
