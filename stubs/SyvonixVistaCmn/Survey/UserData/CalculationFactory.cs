// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// Builds calculations from their code (see eCalculationCode): each known code has a name
    /// and a type (inner or total).
    /// </summary>
    public static class CalculationFactory
    {
        private static readonly Dictionary<eCalculationCode, string> Names = new Dictionary<eCalculationCode, string>
        {
            { eCalculationCode.Count, "Count" }, { eCalculationCode.ColumnPercent, "Column %" },
            { eCalculationCode.RowPercent, "Row %" }, { eCalculationCode.TotalPercent, "Total %" },
            { eCalculationCode.TotalCount, "Total count" }, { eCalculationCode.TotalColumnPercent, "Total column %" },
            { eCalculationCode.Mean, "Mean" }, { eCalculationCode.StandardDeviation, "Standard deviation" },
            { eCalculationCode.Minimum, "Minimum" }, { eCalculationCode.Maximum, "Maximum" },
            { eCalculationCode.Sum, "Sum" }, { eCalculationCode.Script, "Script" }
        };

        /// <summary>
        /// A calculation of a known code, or null. When the settings hold a calculation of that
        /// code, a copy of it (with its options) is given.
        /// </summary>
        public static ICalculation GetCalculation(IContext context, int code, IXTabSettings settings)
        {
            if (!Names.ContainsKey((eCalculationCode)code))
            {
                return null;
            }
            Calculation stored = settings == null || settings.Calculations == null ? null
                : settings.Calculations.Cast<Calculation>().FirstOrDefault(c => c.Code == code);
            return stored != null ? Calculation.FromHashtable(stored.ToHashtable()) : new Calculation(code, Names[(eCalculationCode)code]);
        }

        public static ICalculationCollection GetCollection(IContext context)
        {
            return new CalculationCollection();
        }

        /// <summary>
        /// Every calculation (custom), those that can total a table's rows or columns (total),
        /// or those that can sort responses (sort: the inner ones but the script).
        /// </summary>
        public static ICalculationCollection GetStandardCollection(IContext context, eCalculationCollectionType type)
        {
            CalculationCollection collection = new CalculationCollection();
            foreach (eCalculationCode code in Names.Keys.Where(c => type == eCalculationCollectionType.Custom
                || (type == eCalculationCollectionType.Total) == (GetCalculationType((int)c) == eCalculationType.Total) && c != eCalculationCode.Script))
            {
                collection.Add(new Calculation((int)code, Names[code]));
            }
            return collection;
        }

        /// <summary>
        /// The calculations of fresh settings: count and column percentage, selected.
        /// </summary>
        public static ICalculationCollection GetDefaultCollection(IContext context)
        {
            CalculationCollection collection = new CalculationCollection();
            foreach (eCalculationCode code in new[] { eCalculationCode.Count, eCalculationCode.ColumnPercent })
            {
                collection.Add(new Calculation((int)code, Names[code]) { IsSelected = true });
            }
            return collection;
        }

        public static IConditionalFormatting GetConditionalFormatting()
        {
            return new ConditionalFormatting();
        }

        public static eCalculationType GetCalculationType(int code)
        {
            return code >= (int)eCalculationCode.TotalCount && code <= (int)eCalculationCode.Sum ? eCalculationType.Total : eCalculationType.Inner;
        }
    }
}
