// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.Scripting
{
    public interface ISyvonixScriptAdapator
    {
        string Uglify(string script);
        string Beautify(string script);
    }
}
