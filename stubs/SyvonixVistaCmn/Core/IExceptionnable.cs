// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Core
{
    public interface IExceptionnable
    {
        Exception LastException { get; }

        void ThrowException(Exception exception, int exceptionLevel);
    }
}
