// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey
{
    public interface IWaveCollection : IEnumerable<IWave>
    {
        bool Contains(int waveId);

        string ToJSON();
    }
}
