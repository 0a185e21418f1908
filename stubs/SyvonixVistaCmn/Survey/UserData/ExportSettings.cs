// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public class ExportSettings
    {
        public enum eFormat
        {
            None,
            Excel,
            Iris
        }

        public ExportSettings(string fileName, eFormat format, bool fileNameFromTitle)
        {
            FileName = fileName;
            Format = format;
            FileNameFromTitle = fileNameFromTitle;
        }

        public string FileName { get; set; }

        public eFormat Format { get; set; }

        public bool FileNameFromTitle { get; set; }

        public bool SkipSummary { get; set; }
    }
}
