// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Analysis.RawData
{
    public interface IRawData
    {
        Exception LastException { get; }

        IRawDataResult Result { get; }

        bool Execute();
    }
}
