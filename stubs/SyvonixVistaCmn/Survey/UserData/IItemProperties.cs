// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    public interface IItemProperties
    {
        int SubPopulationId { get; set; }
        int LevelId { get; set; }
        int UniverseId { get; set; }
        int WeightingId { get; set; }
        void AddSubPopulation(int subPopulationId);
    }
}
