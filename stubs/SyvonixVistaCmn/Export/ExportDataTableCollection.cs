// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Export
{
    /// <summary>
    /// The tables of one workbook, a sheet each.
    /// </summary>
    public class ExportDataTableCollection : List<IExportDataTable>, IExportDataTableCollection
    {
    }
}
