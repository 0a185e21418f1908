// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Core
{
    public interface IBasicList<T> : IEnumerable<T>
    {
        int Count { get; }

        T this[int index] { get; }
    }
}
