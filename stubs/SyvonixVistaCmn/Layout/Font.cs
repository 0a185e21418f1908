// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;

namespace SyvonixVistaCmn.Layout
{
    public class Font : IFont
    {
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public string HexaForeColor { get; set; }
        public string HexaBackColor { get; set; }

        public Font Clone()
        {
            return (Font)MemberwiseClone();
        }

        /// <summary>
        /// Adds the formatting to a JSON object, under the keys the requests use.
        /// </summary>
        public void AddTo(IDictionary json)
        {
            json["bold"] = IsBold;
            json["italic"] = IsItalic;
            json["underline"] = IsUnderline;
            json["foreColor"] = HexaForeColor ?? string.Empty;
            json["backColor"] = HexaBackColor ?? string.Empty;
        }
    }
}
