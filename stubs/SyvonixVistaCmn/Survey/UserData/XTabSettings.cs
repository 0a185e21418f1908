// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Stored cross-tab settings (table XTabSettings): merge options and calculations, kept as
    /// JSON in the Definition column. SurveyId 0 marks settings for every survey.
    /// </summary>
    public class XTabSettings : DbEntity, IXTabSettings
    {
        public enum eApplyTo
        {
            Any
        }

        public XTabSettings(DbObjectComposite row) : base(row)
        {
            MergeOptions = new MergeOptions();
            Hashtable definition = JSON.JsonDecode(row.GetString("Definition")) as Hashtable;
            if (definition == null)
            {
                Calculations = CalculationFactory.GetDefaultCollection(row.Context);
                return;
            }
            ObjectProperties.Fill(MergeOptions, definition["mergeOptions"] as Hashtable ?? new Hashtable());
            Calculations = new CalculationCollection();
            foreach (Hashtable calculation in definition["calculations"] as ArrayList ?? new ArrayList())
            {
                Calculations.Add(Calculation.FromHashtable(calculation));
            }
        }

        public eApplyTo ApplyTo
        {
            get { return (eApplyTo)Row.GetInt("ApplyTo"); }
            set { Row["ApplyTo"] = (int)value; }
        }

        public IMergeOptions MergeOptions { get; private set; }

        public ICalculationCollection Calculations { get; set; }

        public override bool Save()
        {
            WriteDefinition();
            return base.Save();
        }

        public override Hashtable ToSnapshot()
        {
            WriteDefinition();
            return base.ToSnapshot();
        }

        private void WriteDefinition()
        {
            Row["Definition"] = JSON.JsonEncode(Definition(new JSONCalculationSettings(eJSONCalculationDimension.None, true)));
        }

        public string ToJSON(JSONXTabSettings settings)
        {
            return JSON.JsonEncode(ToHashtable(settings));
        }

        /// <summary>
        /// Id, name, survey, apply-to, creator and deletion; verbose adds the merge options and
        /// every option of the calculations.
        /// </summary>
        public Hashtable ToHashtable(JSONXTabSettings settings)
        {
            JSONCalculationSettings calculations = settings.CalculationSettings;
            Hashtable json = settings.Verbose ? Definition(new JSONCalculationSettings(calculations.Dimension, true, calculations.Adaptor)) : new Hashtable();
            json["id"] = Id;
            json["name"] = Name;
            json["surveyId"] = SurveyId;
            json["applyTo"] = (int)ApplyTo;
            json["createdBy"] = CreatedBy;
            json["isDeleted"] = IsDeleted;
            return json;
        }

        private Hashtable Definition(JSONCalculationSettings calculations)
        {
            return new Hashtable
            {
                { "mergeOptions", ObjectProperties.ToHashtable(MergeOptions) },
                { "calculations", ((CalculationCollection)Calculations).ToArrayList(calculations) }
            };
        }
    }
}
