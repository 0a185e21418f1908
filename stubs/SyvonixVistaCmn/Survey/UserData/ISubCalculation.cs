// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ISubCalculation
    {
        int CalculationCode { get; set; }

        IItemProperties Properties { get; }
    }
}
