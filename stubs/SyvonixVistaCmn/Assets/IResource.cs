// Stand-in for the missing SyvonixVistaCmn library.
using System.IO;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Assets
{
    public interface IResource : IDbObjectSharing
    {
        bool IsDeleted { get; }
        eResourceType Type { get; }
        string Content { get; }
        Stream GetStream();
        string GetMimeType();
        string Name { get; set; }
        void SetFile(string fileName, Stream content);
        bool Save();
        bool Delete();
        string ToJSON(bool verbose);
    }
}
