// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Export
{
    public class ExportDataTable : IExportDataTable
    {
        public ExportDataTable(string title, IEnumerable<string> headers)
        {
            Title = title;
            Headers = new List<string>(headers);
            Rows = new List<object[]>();
        }

        public string Title { get; private set; }

        public IList<string> Headers { get; private set; }

        public IList<object[]> Rows { get; private set; }
    }
}
