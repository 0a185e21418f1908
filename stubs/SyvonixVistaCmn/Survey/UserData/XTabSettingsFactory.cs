// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class XTabSettingsFactory
    {
        /// <summary>
        /// The settings the user sees (its own and those shared with it) for the current survey,
        /// with those for every survey.
        /// </summary>
        public static IXTabSettingsCollection GetCollection(IContext context)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@survey", context.Survey == null ? 0 : context.Survey.Id } };
            return new XTabSettingsCollection(DbEntity.LoadVisible(context, Table.XTabSettings, "[SurveyId] IN (0, @survey)", parameters)
                .Select(row => new XTabSettings(row)).ToList());
        }

        /// <summary>
        /// Loads the settings with the given id (deleted or not; null when there is none), or
        /// gives fresh settings for the current survey, with the default calculations, when id
        /// is 0.
        /// </summary>
        public static IXTabSettings GetSettings(IContext context, int id = 0)
        {
            if (id != 0)
            {
                DbObjectComposite row = DbObjectComposite.Load(context, Table.XTabSettings, id);
                return row == null ? null : new XTabSettings(row);
            }
            XTabSettings settings = new XTabSettings(new DbObjectComposite(context, Table.XTabSettings));
            settings.SurveyId = context.Survey == null ? 0 : context.Survey.Id;
            return settings;
        }
    }
}
