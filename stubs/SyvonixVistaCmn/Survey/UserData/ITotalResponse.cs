// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ITotalResponse
    {
        bool Enable { get; set; }

        int Position { get; set; }

        IResponse Response { get; set; }
    }
}
