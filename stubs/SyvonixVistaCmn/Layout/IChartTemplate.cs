// Stand-in for the missing SyvonixVistaCmn library.
using System.IO;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Layout
{
    public interface IChartTemplate : IDbObjectSharing
    {
        string Name { get; set; }
        string Definition { get; set; }
        int ApplyTo { get; set; }
        bool IsDeleted { get; }
        eChartEngine ChartEngine { get; }
        bool Save();
        bool Delete();
        string ToJSON(bool verbose);
        void Export(Stream output);
    }
}
