// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Core
{
    public static class LanguageFactory
    {
        public static readonly ITableSchemaEntity Languages = new TableSchemaEntity("Languages", "language");

        private class Language : ILanguage
        {
            public int Id { get; set; }
        }

        /// <summary>
        /// The language with this id, abbreviation or name, or null.
        /// </summary>
        public static ILanguage Find(IContext context, string idOrName)
        {
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, Languages, "[Id]=@value OR [Abbreviation]=@value OR [Name]=@value",
                new Dictionary<string, object> { { "@value", idOrName } }).FirstOrDefault();
            return row == null ? null : new Language { Id = row.Id };
        }
    }
}
