// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Assets
{
    /// <summary>
    /// The resources the user sees: its own and those shared with it.
    /// </summary>
    public class ResourceCollection : IResourceCollection
    {
        private readonly List<Resource> _resources;

        public ResourceCollection(List<Resource> resources)
        {
            _resources = resources;
        }

        public string ToJSON(bool verbose)
        {
            return JSON.JsonEncode(new ArrayList(_resources.Select(r => r.ToHashtable(verbose)).ToList()));
        }
    }
}
