// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Activity
{
    public interface IActivityEvent
    {
        bool IsClosed { get; }

        void Close(int errorCode, string responseMeta);

        void UpdateSurvey();
    }
}
