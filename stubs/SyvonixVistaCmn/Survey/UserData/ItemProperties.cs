// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The sub-population, level, universe and weighting an item (question, response, cross-tab)
    /// is computed with; 0 means none. AddSubPopulation adds a sub-population to combine; Scripts
    /// are filters to combine too (the temporary sub-populations a stored definition keeps).
    /// </summary>
    public class ItemProperties : IItemProperties
    {
        public ItemProperties()
        {
            SubPopulationIds = new List<int>();
            Scripts = new List<string>();
        }

        public int SubPopulationId { get; set; }
        public int LevelId { get; set; }
        public int UniverseId { get; set; }
        public int WeightingId { get; set; }
        public List<int> SubPopulationIds { get; private set; }
        public List<string> Scripts { get; private set; }

        public void AddSubPopulation(int subPopulationId)
        {
            SubPopulationIds.Add(subPopulationId);
        }

        public ItemProperties Clone()
        {
            ItemProperties copy = (ItemProperties)MemberwiseClone();
            copy.SubPopulationIds = new List<int>(SubPopulationIds);
            copy.Scripts = new List<string>(Scripts);
            return copy;
        }

        /// <summary>
        /// Adds the properties to a JSON object, under the keys the requests use.
        /// </summary>
        public void AddTo(IDictionary json)
        {
            json["subPopulation"] = SubPopulationId;
            json["level"] = LevelId;
            json["universe"] = UniverseId;
            json["weighting"] = WeightingId;
        }
    }
}
