// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Survey
{
    public interface ISurveySettings
    {
        ISurveySettings UserSettings { get; }

        int SettingsId { get; set; }

        int LanguageId { get; set; }

        int SubPopulationId { get; set; }

        int UniverseId { get; set; }

        int WeightingId { get; set; }

        int LevelId { get; set; }

        int TabStyleId { get; set; }

        int ChartTemplateId { get; set; }

        int CaptionInTree { get; set; }

        int CaptionInProfile { get; set; }

        string WaveIds { get; }

        ISurveySettingsTotalResponses TotalResponses { get; }

        Exception LastException { get; }

        bool Save();

        string ToJSON();

        string GetCacheHash();
    }
}
