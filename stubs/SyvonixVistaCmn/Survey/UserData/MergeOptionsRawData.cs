// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// How raw data shows answers: the separator of a multiple question's responses, captions
    /// or values, and the texts that replace "don't know" / "no answer" values.
    /// </summary>
    public class MergeOptionsRawData : IMergeOptionsRawData
    {
        public MergeOptionsRawData()
        {
            ResponsesSeparator = ", ";
            ReplaceNumericDKBy = string.Empty;
            ReplaceNumericNABy = string.Empty;
            ReplaceDateTimeDKBy = string.Empty;
            ReplaceDateTimeNABy = string.Empty;
            DateTimeFormat = string.Empty;
        }

        public string ResponsesSeparator { get; set; }
        public eRawDataDisplayValue DisplayValue { get; set; }
        public string ReplaceNumericDKBy { get; set; }
        public string ReplaceNumericNABy { get; set; }
        public string ReplaceDateTimeDKBy { get; set; }
        public string ReplaceDateTimeNABy { get; set; }
        public string DateTimeFormat { get; set; }
    }
}
