// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Exceptions
{
    public interface ISyvonixScriptCompilerException
    {
    }
}
