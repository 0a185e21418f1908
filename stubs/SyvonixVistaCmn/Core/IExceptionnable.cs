// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// A class that reports its failures through an exception (the handler does).
    /// </summary>
    public interface IExceptionnable
    {
    }
}
