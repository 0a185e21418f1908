// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.IO;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Layout
{
    /// <summary>
    /// A chart template (table ChartTemplates): its definition is the JSON of a chart's options.
    /// </summary>
    public class ChartTemplate : LayoutItem, IChartTemplate
    {
        public ChartTemplate(DbObjectComposite row) : base(row)
        {
        }

        public eChartEngine ChartEngine
        {
            get { return eChartEngine.ChartJS; }
        }

        /// <summary>
        /// Verbose gives the definition as a JSON value (its text when it is not JSON).
        /// </summary>
        public override Hashtable ToHashtable(bool verbose)
        {
            Hashtable json = base.ToHashtable(verbose);
            json["engine"] = ChartEngine.ToString();
            if (verbose)
            {
                json["definition"] = JSON.JsonDecode(Definition) ?? Definition;
            }
            return json;
        }

        public void Export(Stream output)
        {
            WriteZip(output, ".json", Definition);
        }
    }
}
