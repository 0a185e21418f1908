// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A calculation of a cross-tab: its code (the summary sub-calculation's), the codes of its
    /// totals in rows and columns, where and how it is displayed, and its formatting.
    /// </summary>
    public class Calculation : ICalculation
    {
        private readonly SubCalculation[] _subCalculations;

        public Calculation(int code, string name)
        {
            _subCalculations = new[] { new SubCalculation(code), new SubCalculation(code), new SubCalculation(code) };
            Name = name;
            Script = string.Empty;
            BaseScript = string.Empty;
            Display = eCalculationDisplayType.Normal;
            IsRow = true;
            IsColumn = true;
            IsCrossTab = true;
            RankingOptions = new RankingOptions();
            NumberFormatting = new NumberFormatting();
            ConditionalFormattings = new List<IConditionalFormatting>();
            AdvancedOptions = new Dictionary<string, object>();
        }

        public int Code { get { return this[eSubCalculationIndex.ForSummary].CalculationCode; } }
        public string Name { get; set; }
        public string Script { get; set; }
        public string BaseScript { get; set; }
        public bool IsSelected { get; set; }
        public eCalculationDisplayType Display { get; set; }
        public bool IsTotalImplicit { get; set; }
        public bool IsRunTotalsInSubLevel { get; set; }
        public bool IsHidden { get; set; }
        public bool IsRow { get; set; }
        public bool IsColumn { get; set; }
        public bool IsCrossTab { get; set; }
        public IRankingOptions RankingOptions { get; private set; }
        public INumberFormatting NumberFormatting { get; private set; }
        public IList<IConditionalFormatting> ConditionalFormattings { get; private set; }
        public IDictionary<string, object> AdvancedOptions { get; private set; }

        public ISubCalculation this[eSubCalculationIndex index]
        {
            get { return _subCalculations[(int)index]; }
        }

        public eCalculationType GetCalculationType()
        {
            return CalculationFactory.GetCalculationType(Code);
        }

        /// <summary>
        /// The calculation as a JSON object (ObjectProperties' names), with its sub-calculations
        /// (summary, rows, columns), conditional formattings, advanced options and type.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable json = ObjectProperties.ToHashtable(this);
            json["subCalculations"] = new ArrayList(_subCalculations.Select(ObjectProperties.ToHashtable).ToList());
            json["conditionalFormattings"] = new ArrayList(ConditionalFormattings.Select(ObjectProperties.ToHashtable).ToList());
            json["advancedOptions"] = new Hashtable(AdvancedOptions.ToDictionary(o => o.Key, o => o.Value));
            json["type"] = GetCalculationType() == eCalculationType.Inner ? "inner" : "total";
            return json;
        }

        /// <summary>
        /// The calculation ToHashtable wrote.
        /// </summary>
        public static Calculation FromHashtable(Hashtable json)
        {
            Calculation calculation = new Calculation(Convert.ToInt32(json["code"]), string.Empty);
            ObjectProperties.Fill(calculation, json);
            ArrayList subCalculations = json["subCalculations"] as ArrayList ?? new ArrayList();
            for (int i = 0; i < subCalculations.Count && i < calculation._subCalculations.Length; i++)
            {
                ObjectProperties.Fill(calculation._subCalculations[i], (Hashtable)subCalculations[i]);
            }
            foreach (Hashtable item in json["conditionalFormattings"] as ArrayList ?? new ArrayList())
            {
                ConditionalFormatting formatting = new ConditionalFormatting();
                ObjectProperties.Fill(formatting, item);
                calculation.ConditionalFormattings.Add(formatting);
            }
            foreach (DictionaryEntry option in json["advancedOptions"] as Hashtable ?? new Hashtable())
            {
                calculation.AdvancedOptions[(string)option.Key] = option.Value;
            }
            return calculation;
        }
    }
}
