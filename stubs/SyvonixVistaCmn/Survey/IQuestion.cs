// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    public interface IQuestion
    {
        int Id { get; }

        string Key { get; }

        string Shortcut { get; }

        string Caption { get; set; }

        string ShortCaption { get; }

        eQuestionType Type { get; }

        IItemProperties Properties { get; }

        IFont Formatting { get; }

        IQuestionSettings Settings { get; }

        IResponseCollection Responses { get; }

        ICalculatedQuestion CalculatedQuestion { get; }

        bool IsClosed();

        void InitResponsesDistribution();

        string ToJSON(JSONQuestionSettings settings);
    }
}
