// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer
{
    public interface ITableSchemaEntityBelongsToSurvey : ITableSchemaEntity
    {
        string SurveyId { get; }
    }
}
