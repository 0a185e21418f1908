// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Stored cross-tab settings; Id, LastException and GetSharings come from IDbObjectSharing.
    /// </summary>
    public interface IXTabSettings : IDbObjectSharing
    {
        string Name { get; set; }

        int SurveyId { get; set; }

        bool IsDeleted { get; }

        XTabSettings.eApplyTo ApplyTo { get; set; }

        IMergeOptions MergeOptions { get; }

        ICalculationCollection Calculations { get; set; }

        bool Save();

        bool Delete();

        string ToJSON(JSONXTabSettings settings);
    }
}
