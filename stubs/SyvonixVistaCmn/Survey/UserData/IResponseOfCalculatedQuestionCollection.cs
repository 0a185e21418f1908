// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IResponseOfCalculatedQuestionCollection : IBasicList<IResponseOfCalculatedQuestion>
    {
        void Add(IResponseOfCalculatedQuestion response);
        void Clear();
    }
}
