// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IResponseOfCalculatedQuestion
    {
        IResponse Response { get; }
        string Script { get; }
    }
}
