// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTab
    {
        Exception LastException { get; }

        IXTabResultPageCollection Pages { get; }

        bool Execute();
    }
}
