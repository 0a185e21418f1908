// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Globalization;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The responses of a calculated question; each takes its position (from 1) as entry code.
    /// </summary>
    public class ResponseOfCalculatedQuestionCollection : List<IResponseOfCalculatedQuestion>, IResponseOfCalculatedQuestionCollection
    {
        public new void Add(IResponseOfCalculatedQuestion response)
        {
            base.Add(response);
            response.Response.EntryCode = Count.ToString(CultureInfo.InvariantCulture);
        }
    }
}
