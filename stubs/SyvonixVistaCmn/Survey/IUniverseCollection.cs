// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey
{
    public interface IUniverseCollection : IEnumerable<IUniverse>
    {
        string ToJSON();
    }
}
