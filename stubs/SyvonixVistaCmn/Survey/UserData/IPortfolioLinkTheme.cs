// Stand-in for the missing SyvonixVistaCmn library.
using System.IO;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IPortfolioLinkTheme : IDbObjectSharing
    {
        string Name { get; set; }
        string Definition { get; set; }
        bool IsDeleted { get; }
        bool Save();
        bool Delete();
        string ToJSON();
        void Export(Stream output);
    }
}
