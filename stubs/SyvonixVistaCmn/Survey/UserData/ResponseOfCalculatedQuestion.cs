// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A response of a calculated question: its caption (the response, which carries the script
    /// too) and the script of the interviews that have it.
    /// </summary>
    public class ResponseOfCalculatedQuestion : IResponseOfCalculatedQuestion
    {
        public ResponseOfCalculatedQuestion(string caption, string script)
        {
            Script = script ?? string.Empty;
            Response = new Response { Caption = caption ?? string.Empty, Script = Script };
        }

        public IResponse Response { get; private set; }
        public string Script { get; private set; }
    }
}
