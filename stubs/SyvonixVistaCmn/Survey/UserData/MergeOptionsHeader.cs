// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A page header or footer: its left, centre and right texts.
    /// </summary>
    public class MergeOptionsHeader : IMergeOptionsHeader
    {
        public MergeOptionsHeader(string name, string left, string center, string right)
        {
            Name = name;
            Left = left;
            Center = center;
            Right = right;
        }

        public string Name { get; private set; }
        public string Left { get; set; }
        public string Center { get; set; }
        public string Right { get; set; }
    }
}
