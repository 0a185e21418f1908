// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    public class XTabSettingsCollection : IXTabSettingsCollection
    {
        private readonly List<XTabSettings> _settings;

        public XTabSettingsCollection(List<XTabSettings> settings)
        {
            _settings = settings;
        }

        public string ToJSON(JSONXTabSettings settings)
        {
            return JSON.JsonEncode(new ArrayList(_settings.Select(s => s.ToHashtable(settings)).ToList()));
        }
    }
}
