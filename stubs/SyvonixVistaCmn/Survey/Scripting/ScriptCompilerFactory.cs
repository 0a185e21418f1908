// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.Scripting
{
    public static class ScriptCompilerFactory
    {
    }
}
