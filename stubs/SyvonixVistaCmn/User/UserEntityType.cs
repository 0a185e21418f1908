// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.User
{
    public enum UserEntityType
    {
        User = 1,
        GroupUsers = 2,
        CustomerUsers = 3,
        Organization = 4,
        All = 5,
        GuestSyvonixCustomerServicesReader = 6
    }
}
