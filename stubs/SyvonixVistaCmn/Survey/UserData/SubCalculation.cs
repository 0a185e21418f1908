// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The calculation code used for a calculation's summary, total rows or total columns, and
    /// the properties it is computed with.
    /// </summary>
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
}
