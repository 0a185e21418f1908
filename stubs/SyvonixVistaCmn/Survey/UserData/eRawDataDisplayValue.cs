// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public enum eRawDataDisplayValue
    {
        Caption = 0,
        Value = 1
    }
}
