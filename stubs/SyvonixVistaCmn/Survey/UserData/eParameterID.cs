// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Sub-population ids above SubPopulation_Max and up to SubPopulation_Min (-9999 to 0) are
    /// reserved; temporary sub-populations have ids of -10000 and below.
    /// </summary>
    public enum eParameterID
    {
        SubPopulation_Max = -10000,
        SubPopulation_Min = 0
    }
}
