// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Specialized;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A filter of the survey's interviews, over its row of the SubPopulations table: a name,
    /// a description and a script (what the cross-tab runs through ScriptEvaluator). A temporary
    /// one is a row of TemporarySubPopulations, kept for the session that saved it (SessionId),
    /// with the id -10000 - row id; "all interviews" has the id -1 and an empty script.
    /// </summary>
    public class SubPopulation : DbEntity, ISubPopulation
    {
        public static readonly ITableSchemaEntityBelongsToSurvey Temporary = new TableSchemaEntity("TemporarySubPopulations", "temporarysubpopulation");

        public SubPopulation(DbObjectComposite row) : base(row)
        {
        }

        public new int Id
        {
            get { return IsTemporary ? (int)eParameterID.SubPopulation_Max - Row.Id : Row.Id; }
        }

        public bool IsTemporary { get { return Schema == Temporary; } }
        public int ApplyTo { get { return Row.GetInt("ApplyTo"); } set { Row["ApplyTo"] = value; } }
        public string Description { get { return Row.GetString("Description"); } set { Row["Description"] = value; } }
        public string Script { get { return Row.GetString("Script"); } set { Row["Script"] = value; } }

        /// <summary>
        /// A sub-population is its script: one without is not saved.
        /// </summary>
        public override bool Save()
        {
            return string.IsNullOrWhiteSpace(Script) ? Fail("error.expectedDefinitionOrScript") : base.Save();
        }

        /// <summary>
        /// Session saves a temporary copy for the session (a temporary one is updated);
        /// LikeTemporary does the same for a new one and keeps an existing one as it is;
        /// TemporarySaved updates a temporary one.
        /// </summary>
        public bool Save(eSubPopulationSaveMethod method)
        {
            if (method == eSubPopulationSaveMethod.LikeTemporary && Id != 0)
            {
                return true;
            }
            if (!IsTemporary)
            {
                DbObjectComposite copy = new DbObjectComposite(Context, Temporary);
                foreach (string column in new[] { "SurveyId", "Name", "Description", "ApplyTo", "Script" })
                {
                    copy[column] = Row[column];
                }
                copy["SessionId"] = Context.SessionId;
                Row = copy;
            }
            return Save();
        }

        public string ToJSON(ISyvonixScriptAdapator adaptor = null)
        {
            return JSON.JsonEncode(ToDictionary(adaptor));
        }

        /// <summary>
        /// Id, name and description; the script too (beautified) given an adaptor.
        /// </summary>
        public IDictionary ToDictionary(ISyvonixScriptAdapator adaptor)
        {
            IDictionary json = new OrderedDictionary { { "id", Id }, { "name", Name }, { "description", Description } };
            if (IsTemporary)
            {
                json["temporary"] = true;
            }
            if (adaptor != null)
            {
                json["script"] = adaptor.Beautify(Script);
            }
            return json;
        }
    }
}
