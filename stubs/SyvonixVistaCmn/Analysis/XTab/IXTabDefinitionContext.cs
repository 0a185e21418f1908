// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Analysis.XTab
{
    public interface IXTabDefinitionContext
    {
    }
}
