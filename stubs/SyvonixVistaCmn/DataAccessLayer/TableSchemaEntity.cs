// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.DataAccessLayer
{
    public class TableSchemaEntity : ITableSchemaEntityBelongsToSurvey
    {
        public TableSchemaEntity(string tableName, string internalEntityName)
        {
            TableName = tableName;
            InternalEntityName = internalEntityName;
        }

        public string TableName { get; private set; }
        public string InternalEntityName { get; private set; }
        public string Id { get { return "Id"; } }
        public string Name { get { return "Name"; } }
        public string IsDeleted { get { return "IsDeleted"; } }
        public string SurveyId { get { return "SurveyId"; } }
    }

    public class UsersTableSchema : TableSchemaEntity
    {
        public UsersTableSchema() : base("Users", "user")
        {
        }

        public string Login { get { return "Login"; } }
        public string Password { get { return "Password"; } }
        public string Email { get { return "Email"; } }
        public string AuthenticityToken { get { return "AuthenticityToken"; } }
    }

    public class PortfolioItemsTableSchema : TableSchemaEntity
    {
        public PortfolioItemsTableSchema() : base("PortfolioItems", "portfolioitem")
        {
        }

        public string PortfolioId { get { return "PortfolioId"; } }
    }
}
