// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Activity
{
    public interface IActivityStats
    {
        Exception LastException { get; }

        IActivityStatsResult Result { get; }

        bool Execute();
    }
}
