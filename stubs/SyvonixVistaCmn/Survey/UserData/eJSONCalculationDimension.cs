// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eJSONCalculationDimension
    {
        None,
        Standard,
        Flat,
        Cross
    }
}
