// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A user's settings for a survey, over its row of the SurveySettings table. Its JSON uses the
    /// names of saveSurveySettings' parameters.
    /// </summary>
    public class SurveySettings : ISurveySettings
    {
        public static readonly ITableSchemaEntity Table = new TableSchemaEntity("SurveySettings", "surveysettings");

        private readonly DbObjectComposite _row;
        private SurveySettingsTotalResponses _totalResponses;

        public SurveySettings(DbObjectComposite row)
        {
            _row = row;
        }

        public ISurveySettings UserSettings { get { return this; } }
        public int SettingsId { get { return _row.GetInt("SettingsId"); } set { _row["SettingsId"] = value; } }
        public int LanguageId { get { return _row.GetInt("LanguageId"); } set { _row["LanguageId"] = value; } }
        public int SubPopulationId { get { return _row.GetInt("SubPopulationId"); } set { _row["SubPopulationId"] = value; } }
        public int UniverseId { get { return _row.GetInt("UniverseId"); } set { _row["UniverseId"] = value; } }
        public int WeightingId { get { return _row.GetInt("WeightingId"); } set { _row["WeightingId"] = value; } }
        public int LevelId { get { return _row.GetInt("LevelId"); } set { _row["LevelId"] = value; } }
        public int TabStyleId { get { return _row.GetInt("TabStyleId"); } set { _row["TabStyleId"] = value; } }
        public int ChartTemplateId { get { return _row.GetInt("ChartTemplateId"); } set { _row["ChartTemplateId"] = value; } }
        public int CaptionInTree { get { return _row.GetInt("CaptionInTree"); } set { _row["CaptionInTree"] = value; } }
        public int CaptionInProfile { get { return _row.GetInt("CaptionInProfile"); } set { _row["CaptionInProfile"] = value; } }
        public string WaveIds { get { return _row.GetString("WaveIds"); } }
        public Exception LastException { get; private set; }

        public ISurveySettingsTotalResponses TotalResponses
        {
            get { return _totalResponses ?? (_totalResponses = new SurveySettingsTotalResponses(JSON.JsonDecode(_row.GetString("TotalResponses")) as IDictionary)); }
        }

        public bool Save()
        {
            _row["TotalResponses"] = JSON.JsonEncode(((SurveySettingsTotalResponses)TotalResponses).ToDictionary());
            if (_row.Save())
            {
                return true;
            }
            LastException = _row.LastException;
            return false;
        }

        public string ToJSON()
        {
            IDictionary settings = new OrderedDictionary
            {
                { "settings", SettingsId },
                { "language", LanguageId },
                { "subPopulation", SubPopulationId },
                { "universe", UniverseId },
                { "weighting", WeightingId },
                { "level", LevelId },
                { "tabStyle", TabStyleId },
                { "chart", ChartTemplateId },
                { "captionInTree", CaptionInTree == 1 ? "shortcut" : "caption" },
                { "captionInDimension", CaptionInProfile == 1 ? "shortcut" : "caption" },
                { "waves", WaveIds },
                { "totalResponses", ((SurveySettingsTotalResponses)TotalResponses).ToDictionary() }
            };
            return JSON.JsonEncode(settings);
        }

        /// <summary>
        /// A checksum of what the survey's cached lists depend on: the survey's row and its loop
        /// levels, waves and weightings.
        /// </summary>
        public string GetCacheHash()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@survey", _row.GetInt("SurveyId") } };
            return DbObjectCollectionBase.GetCheckSum("survey", parameters, ("Surveys", "[Id]=@survey"), ("LoopLevels", "[SurveyId]=@survey"),
                ("Waves", "[SurveyId]=@survey"), ("Weightings", "[SurveyId]=@survey"));
        }
    }
}
