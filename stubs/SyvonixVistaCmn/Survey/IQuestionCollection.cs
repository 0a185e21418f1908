// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey
{
    public interface IQuestionCollection : IEnumerable<IQuestion>
    {
        int Count { get; }

        IQuestion this[int index] { get; }

        void Add(IQuestion question);

        void Clear();

        string ToJSON(JSONQuestionSettings settings);

        string ToXml();
    }
}
