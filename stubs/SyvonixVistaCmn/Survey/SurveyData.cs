// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey
{
    /// <summary>
    /// A survey over its row of the Surveys table. As its own package, it hides the questions
    /// marked hidden.
    /// </summary>
    public class SurveyData : ISurvey, IDataSource, ISurveyPackage
    {
        public static readonly ITableSchemaEntity Surveys = new TableSchemaEntity("Surveys", "survey");

        private readonly DbObjectComposite _row;

        public SurveyData(DbObjectComposite row)
        {
            _row = row;
        }

        public int Id { get { return _row.Id; } }
        public string Name { get { return _row.GetString(Surveys.Name); } }
        public bool IsDeleted { get { return _row.GetBool(Surveys.IsDeleted); } }
        public int GroupId { get { return _row.GetInt("GroupId"); } }
        public IDataSource DataSource { get { return this; } }
        public eDataSourceType Type { get { return (eDataSourceType)_row.GetInt("DataSourceType"); } }

        public bool IsQuestionHidden(string questionKey)
        {
            Question question = QuestionFactory.GetQuestionByShortcutOrKey(_row.Context, questionKey) as Question;
            return question != null && question.IsHidden;
        }
    }
}
