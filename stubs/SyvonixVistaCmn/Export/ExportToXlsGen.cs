// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.IO;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Export
{
    public class ExportToXlsGen : IExport
    {
        public ExportToXlsGen(IContext context, Stream output)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public void AddSheet(IExportDataTable dataTable)
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }

        public void Close()
        {
            throw new NotImplementedException("Activity log, exports, transactions and the request cache");
        }
    }
}
