// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IMergeOptionsRawData
    {
        string ResponsesSeparator { get; set; }

        eRawDataDisplayValue DisplayValue { get; set; }

        string ReplaceNumericDKBy { get; set; }

        string ReplaceNumericNABy { get; set; }

        string ReplaceDateTimeDKBy { get; set; }

        string ReplaceDateTimeNABy { get; set; }

        string DateTimeFormat { get; set; }
    }
}
