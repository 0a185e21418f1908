// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    /// <summary>
    /// The pages of a cross-tab's result.
    /// </summary>
    public class XTabResultPageCollection : IXTabResultPageCollection
    {
        private readonly List<XTabResultPage> _pages;

        public XTabResultPageCollection(IXTabDefinition definition, List<XTabResultPage> pages)
        {
            Definition = definition;
            _pages = pages;
        }

        public IXTabDefinition Definition { get; private set; }

        public int Count
        {
            get { return _pages.Count; }
        }

        public IXTabResultPage this[int index]
        {
            get { return _pages[index]; }
        }

        /// <summary>
        /// A sheet per page, after a summary sheet listing the pages unless the settings skip it.
        /// </summary>
        public IExportDataTableCollection ToDataTableCollection(ExportSettings settings)
        {
            ExportDataTableCollection sheets = new ExportDataTableCollection();
            if (!settings.SkipSummary)
            {
                ExportDataTable summary = new ExportDataTable("Summary", new[] { "Page", "Title" });
                for (int i = 0; i < _pages.Count; i++)
                {
                    summary.Rows.Add(new object[] { i + 1, _pages[i].Title });
                }
                sheets.Add(summary);
            }
            sheets.AddRange(_pages.Select(p => p.ToDataTable(Definition.Settings.MergeOptions)));
            return sheets;
        }

        /// <summary>
        /// The list of pages: index, title and type; the verbose form adds each page's content
        /// in its type's format ("json": its JSON object; else its HTML).
        /// </summary>
        public string ToJSON(JSONXTabSettings settings)
        {
            return JSON.JsonEncode(_pages.Select((page, i) =>
            {
                OrderedDictionary json = new OrderedDictionary { { "index", i }, { "title", page.Title }, { "type", page.Type == eXTabResultType.Table ? "table" : "chart" } };
                if (settings.Verbose)
                {
                    json["content"] = (page.Type == eXTabResultType.Table ? settings.TableFormat : settings.ChartFormat) == "json" ? (object)page.ToDictionary() : page.ResultToHTML();
                }
                return json;
            }).ToList());
        }
    }
}
