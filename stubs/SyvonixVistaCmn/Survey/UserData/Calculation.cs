// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using SyvonixVistaCmn.Layout;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A calculation of a cross-tab: its code (the summary sub-calculation's; CalculationFactory
    /// lists the codes) for the inner cells, and the codes used in the total rows and the total
    /// column. IsCrossTab, IsRow and IsColumn say whether it shows in the inner cells, the total
    /// rows and the total column; Display whether it shows in the table, the chart or both. Its
    /// JSON uses the names of the request's calculation objects.
    /// </summary>
    public class Calculation : ICalculation
    {
        private SubCalculation[] _subCalculations;

        public Calculation(int code, string name, int digits, bool percentage)
        {
            Name = name;
            Script = string.Empty;
            BaseScript = string.Empty;
            Display = eCalculationDisplayType.Normal;
            IsRow = IsColumn = IsCrossTab = true;
            _subCalculations = new[] { new SubCalculation(code), new SubCalculation(code), new SubCalculation(code) };
            RankingOptions = new Ranking();
            NumberFormatting = new Formatting { Digits = digits, PercentageSign = percentage, ReplaceZeroBy = string.Empty, ReplaceSmallBy = string.Empty };
            ConditionalFormattings = new List<IConditionalFormatting>();
            AdvancedOptions = new Dictionary<string, object>();
        }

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

        public int Code
        {
            get { return this[eSubCalculationIndex.ForSummary].CalculationCode; }
        }

        public eCalculationType GetCalculationType()
        {
            return CalculationFactory.GetCalculationType(Code);
        }

        /// <summary>
        /// Whether it shows in a table (chart false) or a chart: hidden ones never do; chart-only
        /// ones only in charts; in charts, those displayed in both or in charts only.
        /// </summary>
        public bool IsShownIn(bool chart)
        {
            return !IsHidden && (chart ? Display == eCalculationDisplayType.Normal || Display == eCalculationDisplayType.ChartOnly : Display != eCalculationDisplayType.ChartOnly);
        }

        public Calculation Clone()
        {
            Calculation copy = (Calculation)MemberwiseClone();
            copy._subCalculations = _subCalculations.Select(s => new SubCalculation(s.CalculationCode)).ToArray();
            copy.RankingOptions = (Ranking)((Ranking)RankingOptions).MemberwiseCopy();
            copy.NumberFormatting = (Formatting)((Formatting)NumberFormatting).MemberwiseCopy();
            copy.ConditionalFormattings = new List<IConditionalFormatting>(ConditionalFormattings);
            copy.AdvancedOptions = new Dictionary<string, object>(AdvancedOptions);
            return copy;
        }

        /// <summary>
        /// The calculation's JSON object: code, name, type and selection; the verbose form adds
        /// its options and scripts; the flat dimension adds the total-row options, the cross one
        /// the total-row, total-column and inner-cell options.
        /// </summary>
        public IDictionary ToDictionary(JSONCalculationSettings settings)
        {
            IDictionary json = new OrderedDictionary
            {
                { "code", Code },
                { "name", Name },
                { "type", GetCalculationType() == eCalculationType.Total ? "total" : "inner" },
                { "selected", IsSelected }
            };
            if (settings.Dimension == eJSONCalculationDimension.Flat || settings.Dimension == eJSONCalculationDimension.Cross)
            {
                json["displayInRows"] = IsRow;
                json["totalInRows"] = this[eSubCalculationIndex.ForRows].CalculationCode;
            }
            if (settings.Dimension == eJSONCalculationDimension.Cross)
            {
                json["displayInColumns"] = IsColumn;
                json["displayAtIntersection"] = IsCrossTab;
                json["totalInColumns"] = this[eSubCalculationIndex.ForColumns].CalculationCode;
            }
            if (!settings.Verbose)
            {
                return json;
            }
            json["hidden"] = IsHidden;
            json["table"] = IsShownIn(false);
            json["chart"] = Display == eCalculationDisplayType.Normal || Display == eCalculationDisplayType.ChartOnly;
            json["totalImplicit"] = IsTotalImplicit;
            json["runTotalsInSubLevel"] = IsRunTotalsInSubLevel;
            json["script"] = Beautify(Script, settings);
            json["baseScript"] = Beautify(BaseScript, settings);
            Formatting formatting = (Formatting)NumberFormatting;
            json["numberFormatting"] = new OrderedDictionary
            {
                { "digits", formatting.Digits },
                { "percentSign", formatting.PercentageSign },
                { "parenthesis", formatting.Parenthesis },
                { "replaceZeroBy", new object[] { formatting.EnableZeroReplacement, formatting.ReplaceZeroBy } },
                { "replaceSmallBy", formatting.EnableSmallReplacement ? new object[] { formatting.SmallThreshold, formatting.ReplaceSmallBy } : new object[0] }
            };
            json["ranking"] = new OrderedDictionary
            {
                { "active", RankingOptions.IsActivate },
                { "orientation", (int)RankingOptions.Orientation },
                { "digits", RankingOptions.SignificantDigit },
                { "ascending", RankingOptions.IsAscending }
            };
            json["conditionalFormattings"] = ConditionalFormattings.Select(c => ((ConditionalFormatting)c).ToDictionary()).ToList();
            json["advancedOptions"] = AdvancedOptions;
            return json;
        }

        private static string Beautify(string script, JSONCalculationSettings settings)
        {
            return string.IsNullOrEmpty(script) || settings.Adaptor == null ? script : settings.Adaptor.Beautify(script);
        }

        public class SubCalculation : ISubCalculation
        {
            public SubCalculation(int code)
            {
                CalculationCode = code;
                Properties = new ItemProperties();
            }

            public int CalculationCode { get; set; }
            public IItemProperties Properties { get; private set; }
        }

        public class Ranking : IRankingOptions
        {
            public bool IsActivate { get; set; }
            public eRankingOrientation Orientation { get; set; }
            public int SignificantDigit { get; set; }
            public bool IsAscending { get; set; }

            public object MemberwiseCopy()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// How a value is written: its decimals, a percent sign, parentheses, and the texts that
        /// replace zero and values smaller than a threshold.
        /// </summary>
        public class Formatting : INumberFormatting
        {
            public int Digits { get; set; }
            public bool PercentageSign { get; set; }
            public bool Parenthesis { get; set; }
            public bool EnableZeroReplacement { get; set; }
            public string ReplaceZeroBy { get; set; }
            public bool EnableSmallReplacement { get; set; }
            public double SmallThreshold { get; set; }
            public string ReplaceSmallBy { get; set; }

            public object MemberwiseCopy()
            {
                return MemberwiseClone();
            }

            public string Format(double? value)
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (EnableZeroReplacement && value.Value == 0)
                {
                    return ReplaceZeroBy;
                }
                if (EnableSmallReplacement && value.Value != 0 && Math.Abs(value.Value) < SmallThreshold)
                {
                    return ReplaceSmallBy;
                }
                string text = value.Value.ToString("F" + Math.Max(0, Digits), CultureInfo.InvariantCulture) + (PercentageSign ? "%" : string.Empty);
                return Parenthesis ? "(" + text + ")" : text;
            }
        }

        public class ConditionalFormatting : IConditionalFormatting
        {
            public ConditionalFormatting()
            {
                Formatting = new Font();
            }

            public eConditionalFormattingType ConditionType { get; set; }
            public eConditionalFormattingExtentTo ExtentTo { get; set; }
            public double ValueA { get; set; }
            public double ValueB { get; set; }
            public bool IsTotalRow { get; set; }
            public bool IsTotalColumn { get; set; }
            public bool IsCrossTab { get; set; }
            public IFont Formatting { get; private set; }

            public IDictionary ToDictionary()
            {
                IDictionary json = new OrderedDictionary
                {
                    { "condition", (int)ConditionType },
                    { "extend", (int)ExtentTo },
                    { "values", new[] { ValueA, ValueB } },
                    { "totalRow", IsTotalRow },
                    { "totalColumn", IsTotalColumn },
                    { "crossTab", IsCrossTab }
                };
                ((Font)Formatting).AddTo(json);
                return json;
            }
        }
    }
}
