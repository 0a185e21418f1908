// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Export
{
    /// <summary>
    /// Writes an .xlsx workbook, a sheet per table: named after its title (Excel's rules; "Sheet
    /// n" when empty or taken), the headers in row 1 and the rows below; numbers as numbers,
    /// other values as text, nulls as empty cells. Close writes it to the output.
    /// </summary>
    public class ExportToXlsGen : IExport
    {
        private readonly IContext _context;
        private readonly Stream _output;
        private readonly MemoryStream _buffer = new MemoryStream();
        private readonly SpreadsheetDocument _document;
        private readonly Sheets _sheets;

        public ExportToXlsGen(IContext context, Stream output)
        {
            _context = context;
            _output = output;
            _document = SpreadsheetDocument.Create(_buffer, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
            _document.AddWorkbookPart().Workbook = new Workbook(_sheets = new Sheets());
        }

        public void AddSheet(IExportDataTable dataTable)
        {
            WorksheetPart part = _document.WorkbookPart.AddNewPart<WorksheetPart>();
            SheetData data = new SheetData(NewRow(1, dataTable.Headers.ToArray()));
            data.Append(dataTable.Rows.Select((values, i) => NewRow(i + 2, values)));
            part.Worksheet = new Worksheet(data);
            uint number = (uint)_sheets.Count() + 1;
            string name = Regex.Replace(dataTable.Title ?? string.Empty, @"[\[\]:*?/\\]", string.Empty).Trim();
            name = name.Substring(0, Math.Min(name.Length, 31));
            if (name.Length == 0 || _sheets.Elements<Sheet>().Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                name = "Sheet" + number;
            }
            _sheets.Append(new Sheet { Id = _document.WorkbookPart.GetIdOfPart(part), SheetId = number, Name = name });
        }

        /// <summary>
        /// Writes the workbook to the output; the download that follows ends the request, so the
        /// action's activity event is closed here.
        /// </summary>
        public void Close()
        {
            _document.Close();
            _buffer.WriteTo(_output);
            ActivityEvent.CloseOpen(_context, string.Empty);
        }

        private static Row NewRow(int index, object[] values)
        {
            Row row = new Row { RowIndex = (uint)index };
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    row.Append(NewCell(ColumnName(i) + index, values[i]));
                }
            }
            return row;
        }

        private static Cell NewCell(string reference, object value)
        {
            TypeCode code = Convert.GetTypeCode(value);
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                return new Cell(new CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))) { CellReference = reference };
            }
            return new Cell(new InlineString(new Text(Convert.ToString(value)))) { CellReference = reference, DataType = CellValues.InlineString };
        }

        /// <summary>
        /// The letters of a column (0: A, 26: AA).
        /// </summary>
        private static string ColumnName(int index)
        {
            return (index >= 26 ? ColumnName(index / 26 - 1) : string.Empty) + (char)('A' + index % 26);
        }
    }
}
