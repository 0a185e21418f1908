// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Exceptions
{
    public interface ISyvonixScriptCompilerException
    {
        string Message { get; }
        int Start { get; }
        int Length { get; }
    }
}
