// Stand-in for the missing SyvonixVistaCmn library.
using System.Text;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// Writes JSON text piece by piece. OpenObject/CloseObject delimit an object; Append(key, ...)
    /// writes a member; Append(raw) and Append(builder) write a raw fragment (extra "key":value
    /// members inside an object). A builder whose top level is not a single opened object
    /// renders its top-level items as a JSON array ("[]" when empty), or as an object when they
    /// are keyed members, so ToString always gives valid JSON.
    /// </summary>
    public class JSONBuilder
    {
        private readonly StringBuilder _text = new StringBuilder();
        private int _depth;
        private bool _needsComma;
        private int _topLevelCount;
        private int _topLevelObjectCount;
        private bool _topLevelKeyed;

        public void OpenObject()
        {
            BeginItem(false);
            _text.Append('{');
            _depth++;
            _needsComma = false;
            if (_depth == 1)
            {
                _topLevelObjectCount++;
            }
        }

        public void CloseObject()
        {
            if (_depth == 0)
            {
                return;
            }
            _text.Append('}');
            _depth--;
            _needsComma = true;
        }

        public void Append(string raw)
        {
            if (string.IsNullOrEmpty(raw))
            {
                return;
            }
            BeginItem(false);
            _text.Append(raw);
            _needsComma = true;
        }

        public void Append(JSONBuilder item)
        {
            Append(item == null ? "null" : item.ToString());
        }

        public void Append(string key, string value, bool escape = true)
        {
            string json;
            if (value == null)
            {
                json = "null";
            }
            else if (escape)
            {
                json = JSON.EncodeString(value);
            }
            else
            {
                json = value.Length == 0 ? "null" : value;
            }
            AppendMember(key, json);
        }

        public void Append(string key, int value)
        {
            AppendMember(key, JSON.JsonEncode(value));
        }

        public void Append(string key, long value)
        {
            AppendMember(key, JSON.JsonEncode(value));
        }

        public void Append(string key, double value)
        {
            AppendMember(key, JSON.EncodeNumber(value));
        }

        public void Append(string key, bool value)
        {
            AppendMember(key, value ? "true" : "false");
        }

        public void Append(string key, JSONBuilder value)
        {
            AppendMember(key, value == null ? "null" : value.ToString());
        }

        public void Append(string key, object value)
        {
            AppendMember(key, JSON.JsonEncode(value));
        }

        public override string ToString()
        {
            var result = new StringBuilder(_text.ToString());
            for (int i = 0; i < _depth; i++)
            {
                result.Append('}');
            }
            if (_topLevelCount == 1 && _topLevelObjectCount == 1)
            {
                return result.ToString();
            }
            if (_topLevelKeyed)
            {
                return "{" + result + "}";
            }
            return "[" + result + "]";
        }

        private void AppendMember(string key, string json)
        {
            BeginItem(true);
            _text.Append(JSON.EncodeString(key ?? string.Empty));
            _text.Append(':');
            _text.Append(json);
            _needsComma = true;
        }

        private void BeginItem(bool keyed)
        {
            if (_needsComma)
            {
                _text.Append(',');
            }
            if (_depth == 0)
            {
                _topLevelCount++;
                if (keyed)
                {
                    _topLevelKeyed = true;
                }
            }
        }
    }
}
