// Stand-in for the missing SyvonixVistaCmn library.
using System.IO;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Layout
{
    public interface ITabStyle : IDbObjectSharing
    {
        string Name { get; set; }
        string Definition { get; set; }
        int ApplyTo { get; set; }
        bool IsDeleted { get; }
        string RootClassName { get; }
        string GetCompiledDefinition();
        bool Save();
        bool Delete();
        string ToJSON(bool verbose);
        void Export(eTabStyleFormat format, Stream output);
    }
}
