// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Survey.UserData
{
    public static class XTabSettingsFactory
    {
        private const string Issue = "Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews";

        public static IXTabSettingsCollection GetCollection(IContext context)
        {
            throw new NotImplementedException(Issue);
        }

        /// <summary>
        /// Loads the settings with the given id, or gives fresh settings when id is 0: default
        /// merge options and the default calculations.
        /// </summary>
        public static IXTabSettings GetSettings(IContext context, int id = 0)
        {
            if (id != 0)
            {
                throw new NotImplementedException(Issue);
            }
            return new NewSettings { SurveyId = context.Survey == null ? 0 : context.Survey.Id, Calculations = CalculationFactory.GetDefaultCollection(context) };
        }

        /// <summary>
        /// Settings not stored yet.
        /// </summary>
        private class NewSettings : IXTabSettings
        {
            public int Id { get { return 0; } }
            public int CreatedBy { get { return 0; } }
            public Exception LastException { get { return null; } }
            public string Name { get; set; }
            public int SurveyId { get; set; }
            public bool IsDeleted { get { return false; } }
            public XTabSettings.eApplyTo ApplyTo { get; set; }
            public IMergeOptions MergeOptions { get; } = new MergeOptions();
            public ICalculationCollection Calculations { get; set; }

            public bool Save()
            {
                throw new NotImplementedException(Issue);
            }

            public bool Delete()
            {
                throw new NotImplementedException(Issue);
            }

            public string ToJSON(JSONXTabSettings settings)
            {
                throw new NotImplementedException(Issue);
            }

            public bool SaveSharing(IUserSharingBaseCollection sharings)
            {
                throw new NotImplementedException(Issue);
            }

            public bool DeleteSharing(IUserSharingBaseCollection sharings)
            {
                throw new NotImplementedException(Issue);
            }

            public IUserSharingCollection GetSharings()
            {
                throw new NotImplementedException(Issue);
            }
        }
    }
}
