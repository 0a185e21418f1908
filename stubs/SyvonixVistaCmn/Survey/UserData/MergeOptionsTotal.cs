// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// A total row or column: shown at the end by default, captioned "Total".
    /// </summary>
    public class MergeOptionsTotal : IMergeOptionsTotal
    {
        public MergeOptionsTotal()
        {
            Caption = "Total";
            Visible = true;
        }

        public string Caption { get; set; }
        public bool Visible { get; set; }
        public bool ShowAtBeginning { get; set; }
    }
}
