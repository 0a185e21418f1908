// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    /// <summary>Group / ResponseGroup and Calculated / CalculatedResponse are aliases.</summary>
    public enum eResponseType
    {
        Standard = 0,
        Group = 1,
        ResponseGroup = Group,
        Calculated = 2,
        CalculatedResponse = Calculated
    }
}
