// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey
{
    public interface ILoopLevelCollection : IEnumerable<ILoopLevel>
    {
        string ToJSON();
    }
}
