// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.IO;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Layout
{
    public interface ITabStyle : IDbObjectSharing
    {
        int Id { get; }
        string Name { get; set; }
        string Definition { get; set; }
        int ApplyTo { get; set; }
        bool IsDeleted { get; }
        string RootClassName { get; }
        Exception LastException { get; }
        IUserSharingCollection GetSharings();
        string GetCompiledDefinition();
        bool Save();
        bool Delete();
        string ToJSON(bool verbose);
        void Export(eTabStyleFormat format, Stream output);
    }
}
