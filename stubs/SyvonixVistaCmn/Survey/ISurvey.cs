// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey
{
    public interface ISurvey
    {
        int Id { get; }

        string Name { get; }

        bool IsDeleted { get; }

        IDataSource DataSource { get; }
    }
}
