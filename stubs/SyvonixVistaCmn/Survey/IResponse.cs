// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    public interface IResponse
    {
        eResponseType Type { get; set; }

        string EntryCode { get; set; }

        string Caption { get; set; }

        string Value { get; set; }

        string Script { get; set; }

        bool IsSelected { get; set; }

        bool IsGroupAllResponses { get; set; }

        bool IsGroupAndLeave { get; set; }

        IItemProperties Properties { get; }

        IFont Formatting { get; }

        IResponseSettings Settings { get; }

        IResponseCollection Responses { get; }

        IResponse Clone();

        string ToJSON();
    }
}
