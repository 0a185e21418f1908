// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey
{
    public interface IResponseCollection : IEnumerable<IResponse>
    {
        IResponse GetFromUniqueIdentifier(string identifier);

        void Add(IResponse response);

        void Insert(int index, IResponse response);

        void Clear();

        IResponseCollection Clone();

        string ToJSON(JSONQuestionSettings settings);
    }
}
