// Stand-in for the missing SyvonixVistaCmn library.
using System.Linq;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The calculations a cross-tab computes, by code. Inner ones give a value per row response
    /// and column: 1 counts, 2 column %, 3 row %, 4 total %, 100 custom (the count of the
    /// interviews its script selects, as a % of those its base script selects when it has one).
    /// Total ones give a value per row question and column: 5 base (the interviews that
    /// answered), 6 mean, 7 minimum, 8 maximum and 9 sum of the answers' values (a numeric
    /// question's value, a closed response's factor or else its entry code).
    /// </summary>
    public static class CalculationFactory
    {
        public const int Counts = 1;
        public const int ColumnPercent = 2;
        public const int RowPercent = 3;
        public const int TotalPercent = 4;
        public const int Base = 5;
        public const int Mean = 6;
        public const int Minimum = 7;
        public const int Maximum = 8;
        public const int Sum = 9;
        public const int Custom = 100;

        private static readonly int[] Codes = { Counts, ColumnPercent, RowPercent, TotalPercent, Base, Mean, Minimum, Maximum, Sum, Custom };
        private static readonly string[] Names = { "Counts", "Column %", "Row %", "Total %", "Base", "Mean", "Minimum", "Maximum", "Sum", "Custom" };

        /// <summary>
        /// A new calculation of this code, or a copy of the settings' one; null for an unknown
        /// code.
        /// </summary>
        public static ICalculation GetCalculation(IContext context, int code, IXTabSettings settings)
        {
            Calculation own = settings == null || settings.Calculations == null ? null
                : settings.Calculations.OfType<Calculation>().FirstOrDefault(c => c.Code == code);
            if (own != null)
            {
                return own.Clone();
            }
            int index = System.Array.IndexOf(Codes, code);
            if (index < 0)
            {
                return null;
            }
            bool percentage = code >= ColumnPercent && code <= TotalPercent || code == Custom;
            return new Calculation(code, Names[index], percentage ? 1 : code == Counts || code == Base ? 0 : 2, percentage);
        }

        public static ICalculationCollection GetCollection(IContext context)
        {
            return new CalculationCollection();
        }

        /// <summary>
        /// Custom: every calculation; Total: the total ones; Sort: the inner ones, which a
        /// table's responses can be sorted on.
        /// </summary>
        public static ICalculationCollection GetStandardCollection(IContext context, eCalculationCollectionType type)
        {
            CalculationCollection collection = new CalculationCollection();
            foreach (int code in Codes)
            {
                bool total = GetCalculationType(code) == eCalculationType.Total;
                if (type == eCalculationCollectionType.Custom || total == (type == eCalculationCollectionType.Total))
                {
                    ICalculation calculation = GetCalculation(context, code, null);
                    if (type == eCalculationCollectionType.Sort)
                    {
                        calculation.Display = eCalculationDisplayType.SortTotalList;
                    }
                    collection.Add(calculation);
                }
            }
            return collection;
        }

        /// <summary>
        /// Every calculation, with counts and column % selected.
        /// </summary>
        public static ICalculationCollection GetDefaultCollection(IContext context)
        {
            ICalculationCollection collection = GetStandardCollection(context, eCalculationCollectionType.Custom);
            foreach (Calculation calculation in collection)
            {
                calculation.IsSelected = calculation.Code == Counts || calculation.Code == ColumnPercent;
            }
            return collection;
        }

        public static IConditionalFormatting GetConditionalFormatting()
        {
            return new Calculation.ConditionalFormatting();
        }

        public static eCalculationType GetCalculationType(int code)
        {
            return code >= Base && code <= Sum ? eCalculationType.Total : eCalculationType.Inner;
        }

        /// <summary>
        /// Row % and total % mean something only with a column question.
        /// </summary>
        public static bool NeedsColumns(int code)
        {
            return code == RowPercent || code == TotalPercent;
        }
    }
}
