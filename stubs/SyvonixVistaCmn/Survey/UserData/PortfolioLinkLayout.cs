// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A page a link can be shown with (table PortfolioLinksLayouts): PagePath is its file under
    /// Portfolio/Layouts/.
    /// </summary>
    public class PortfolioLinkLayout : DbEntity, IPortfolioLinkLayout
    {
        public PortfolioLinkLayout(DbObjectComposite row) : base(row)
        {
        }

        public string PagePath { get { return Row.GetString("PagePath"); } }

        public Hashtable ToHashtable()
        {
            return new Hashtable { { "id", Id }, { "name", Name }, { "pagePath", PagePath } };
        }
    }
}
