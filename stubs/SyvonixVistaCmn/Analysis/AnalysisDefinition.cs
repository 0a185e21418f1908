// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis
{
    /// <summary>
    /// What a cross-tab and a raw data listing share: title, the interviews' filters and weighting
    /// (Properties; Waves, null for all), settings and tab style. A new one starts from the user's
    /// survey settings (sub-population, universe, weighting, level, XTab settings, tab style).
    /// </summary>
    public abstract class AnalysisDefinition
    {
        protected AnalysisDefinition(IContext context)
        {
            Context = context;
            Title = string.Empty;
            PortfolioItemName = string.Empty;
            ItemProperties properties = new ItemProperties();
            ISurveySettings user = context.SurveySettings;
            if (user != null)
            {
                properties.SubPopulationId = user.SubPopulationId;
                properties.UniverseId = user.UniverseId;
                properties.WeightingId = user.WeightingId;
                properties.LevelId = user.LevelId;
            }
            Properties = properties;
            IXTabSettings settings = user == null || user.SettingsId <= 0 ? null : XTabSettingsFactory.GetSettings(context, user.SettingsId);
            Settings = settings == null || settings.IsDeleted ? XTabSettingsFactory.GetSettings(context) : settings;
            ITabStyle style = user == null || user.TabStyleId <= 0 ? null : TabStyleFactory.GetTabStyle(context, user.TabStyleId);
            TabStyle = style == null || style.IsDeleted ? TabStyleFactory.GetTabStyle(context) : style;
        }

        public IContext Context { get; private set; }
        public string Title { get; set; }
        public string PortfolioItemName { get; set; }
        public IItemProperties Properties { get; private set; }
        public IWaveCollection Waves { get; set; }
        public IXTabSettings Settings { get; set; }
        public ITabStyle TabStyle { get; set; }
    }
}
