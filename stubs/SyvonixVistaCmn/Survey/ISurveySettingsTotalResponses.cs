// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    public interface ISurveySettingsTotalResponses
    {
        ITotalResponse Row { get; }

        ITotalResponse Column { get; }

        ITotalResponse Edge { get; }
    }
}
