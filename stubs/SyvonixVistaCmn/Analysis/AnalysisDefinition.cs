// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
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

        /// <summary>
        /// What the definition holds, to store it: properties, selected waves (null: all),
        /// copies of its settings and tab style; a temporary sub-population (one of these, or of
        /// the session) is kept by its script. Restore reads it back.
        /// </summary>
        public virtual Hashtable ToStored(IEnumerable<ISubPopulation> temporary)
        {
            ItemProperties properties = (ItemProperties)Properties;
            List<int> ids = SubPopulations();
            bool saved(int id) => id > (int)eParameterID.SubPopulation_Max;
            IEnumerable<string> scripts = ids.Where(id => !saved(id))
                .Select(id => temporary.FirstOrDefault(s => s.Id == id) ?? SubPopulationFactory.GetSubPopulation(Context, id)).Where(s => s != null).Select(s => s.Script);
            return new Hashtable
            {
                { "title", Title }, { "level", properties.LevelId }, { "universe", properties.UniverseId }, { "weighting", properties.WeightingId },
                { "subPopulations", ids.Where(saved).ToList() }, { "scripts", properties.Scripts.Concat(scripts).ToList() },
                { "waves", SelectedWaves() }, { "settings", ((DbEntity)Settings).ToSnapshot() }, { "tabStyle", ((DbEntity)TabStyle).ToSnapshot() }
            };
        }

        public virtual void Restore(Hashtable stored)
        {
            ItemProperties properties = (ItemProperties)Properties;
            Title = stored["title"] as string ?? string.Empty;
            properties.LevelId = Converter.ToInt(stored["level"]);
            properties.UniverseId = Converter.ToInt(stored["universe"]);
            properties.WeightingId = Converter.ToInt(stored["weighting"]);
            properties.SubPopulationId = 0;
            properties.SubPopulationIds.AddRange(Converter.ToInts(stored["subPopulations"]));
            properties.Scripts.AddRange((stored["scripts"] as ArrayList ?? new ArrayList()).OfType<string>());
            if (stored["waves"] is ArrayList)
            {
                List<int> waves = Converter.ToInts(stored["waves"]);
                Waves = WaveFactory.GetCollection(Context);
                foreach (IWave wave in Waves)
                {
                    wave.IsSelected = waves.Contains(wave.Id);
                }
            }
            Settings = new XTabSettings(DbObjectComposite.FromSnapshot(Context, Table.XTabSettings, stored["settings"]));
            TabStyle = new TabStyle(DbObjectComposite.FromSnapshot(Context, Table.TabStyles, stored["tabStyle"]));
        }

        /// <summary>
        /// The definition's JSON form: title, properties, selected waves, settings and tab style.
        /// </summary>
        public virtual Hashtable ToHashtable(JSONPortfolioSettings settings)
        {
            Hashtable json = new Hashtable { { "title", Title }, { "subPopulations", SubPopulations() }, { "waves", SelectedWaves() }, { "tabStyle", Reference(TabStyle as LayoutItem) } };
            ((ItemProperties)Properties).AddTo(json);
            json.Remove("subPopulation");
            if (settings.XTabSettings != null)
            {
                json["settings"] = ((XTabSettings)Settings).ToHashtable(settings.XTabSettings);
            }
            return json;
        }

        private List<int> SubPopulations()
        {
            ItemProperties properties = (ItemProperties)Properties;
            return properties.SubPopulationIds.Concat(new[] { properties.SubPopulationId }).Where(id => id != 0).Distinct().ToList();
        }

        private List<int> SelectedWaves()
        {
            return Waves == null ? null : Waves.Where(w => w.IsSelected).Select(w => w.Id).ToList();
        }

        protected static object Reference(LayoutItem item)
        {
            return item == null ? null : new Hashtable { { "id", item.Id }, { "name", item.Name } };
        }

        protected static List<object> QuestionList(IQuestionCollection questions, JSONPortfolioSettings settings)
        {
            return ((QuestionCollection)questions).ToList(settings.QuestionSettings ?? new JSONQuestionSettings(null, false));
        }
    }
}
