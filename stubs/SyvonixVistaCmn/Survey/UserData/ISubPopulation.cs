// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.Scripting;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ISubPopulation : IDbObjectSharing
    {
        int SurveyId { get; set; }
        int ApplyTo { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Script { get; set; }
        bool IsDeleted { get; }

        bool Save();
        bool Save(eSubPopulationSaveMethod method);
        bool Delete();
        string ToJSON(ISyvonixScriptAdapator adaptor = null);
    }
}
