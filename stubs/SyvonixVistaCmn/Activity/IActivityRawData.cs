// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Activity
{
    public interface IActivityRawData
    {
        Exception LastException { get; }

        IActivityRawDataResult Result { get; }

        bool Execute();
    }
}
