// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Export
{
    public static class ExportDataTableFactory
    {
        public static IExportDataTableCollection GetDataTableCollection(string name)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }
    }
}
