// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Export
{
    /// <summary>
    /// A table to export: its title (the sheet name), column headers and rows of values.
    /// </summary>
    public interface IExportDataTable
    {
        string Title { get; }

        IList<string> Headers { get; }

        IList<object[]> Rows { get; }
    }
}
