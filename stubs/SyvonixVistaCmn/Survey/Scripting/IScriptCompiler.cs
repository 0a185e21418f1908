// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Exceptions;

namespace SyvonixVistaCmn.Survey.Scripting
{
    public interface IScriptCompiler
    {
        object Result { get; }
        ISyvonixScriptCompilerException LastException { get; }

        bool Compile(string script);
    }
}
