// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Activity
{
    public interface IActivityRawDataDefinition
    {
        void AddField(string field);
    }
}
