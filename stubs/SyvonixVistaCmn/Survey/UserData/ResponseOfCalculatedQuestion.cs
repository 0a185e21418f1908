// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A response of a calculated question: its caption (the response) and the script of the
    /// interviews that have it.
    /// </summary>
    public class ResponseOfCalculatedQuestion : IResponseOfCalculatedQuestion
    {
        public ResponseOfCalculatedQuestion(string caption, string script)
        {
            Response = new Response { Caption = caption ?? string.Empty };
            Script = script ?? string.Empty;
        }

        public IResponse Response { get; private set; }
        public string Script { get; private set; }
    }
}
