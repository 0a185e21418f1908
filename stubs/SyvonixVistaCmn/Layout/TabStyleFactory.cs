// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.IO;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Layout
{
    public static class TabStyleFactory
    {
        private const string Issue = "Cross-tab: display, pages, calculations, XTab settings, chart templates, tab styles, interviews";

        /// <summary>
        /// The tab style with this id, or a new one (empty definition) when id is 0.
        /// </summary>
        public static ITabStyle GetTabStyle(IContext context, int id = 0)
        {
            if (id != 0)
            {
                throw new NotImplementedException(Issue);
            }
            return new NewTabStyle();
        }

        public static ITabStyleCollection GetCollection(IContext context)
        {
            throw new NotImplementedException(Issue);
        }

        /// <summary>
        /// A tab style not stored yet: its root class and an empty stylesheet.
        /// </summary>
        private class NewTabStyle : ITabStyle
        {
            public int Id { get { return 0; } }
            public int CreatedBy { get { return 0; } }
            public string Name { get; set; }
            public string Definition { get; set; } = string.Empty;
            public int ApplyTo { get; set; }
            public bool IsDeleted { get { return false; } }
            public string RootClassName { get { return "tabStyle0"; } }
            public Exception LastException { get { return null; } }

            public string GetCompiledDefinition()
            {
                return string.Empty;
            }

            public IUserSharingCollection GetSharings()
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

            public bool Save()
            {
                throw new NotImplementedException(Issue);
            }

            public bool Delete()
            {
                throw new NotImplementedException(Issue);
            }

            public string ToJSON(bool verbose)
            {
                throw new NotImplementedException(Issue);
            }

            public void Export(eTabStyleFormat format, Stream output)
            {
                throw new NotImplementedException(Issue);
            }
        }
    }
}
