// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public static class MergeOptionsFactory
    {
        public static IMergeOptionsHeader GetHeader(string name, string left, string center, string right)
        {
            return new MergeOptionsHeader(name, left, center, right);
        }
    }
}
