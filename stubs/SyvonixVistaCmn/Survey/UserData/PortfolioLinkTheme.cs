// Stand-in for the missing SyvonixVistaCmn library.
using System.IO;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Layout;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A stylesheet for link pages (table PortfolioLinksThemes): its definition is CSS, exported
    /// as a zip holding one .css file.
    /// </summary>
    public class PortfolioLinkTheme : LayoutItem, IPortfolioLinkTheme
    {
        public PortfolioLinkTheme(DbObjectComposite row) : base(row)
        {
        }

        public string ToJSON()
        {
            return ToJSON(true);
        }

        public void Export(Stream output)
        {
            WriteZip(output, ".css", Definition);
        }
    }
}
