// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.XTab
{
    public static class MergeOptionsFactory
    {
        /// <summary>
        /// A header or footer (name tells which) with its left, center and right texts.
        /// </summary>
        public static IMergeOptionsHeader GetHeader(string name, string left, string center, string right)
        {
            return new MergeOptions.Header { Left = left, Center = center, Right = right };
        }
    }
}
