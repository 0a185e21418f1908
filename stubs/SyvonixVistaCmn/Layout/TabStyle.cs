// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.IO;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Layout
{
    /// <summary>
    /// A table style (table TabStyles): its definition is LESS (or plain CSS), compiled into a
    /// stylesheet whose rules apply under the style's root class.
    /// </summary>
    public class TabStyle : LayoutItem, ITabStyle
    {
        public TabStyle(DbObjectComposite row) : base(row)
        {
        }

        public string RootClassName
        {
            get { return "sv-tabstyle-" + Id; }
        }

        public string GetCompiledDefinition()
        {
            return LessCompiler.Compile(Definition, "." + RootClassName);
        }

        public override Hashtable ToHashtable(bool verbose)
        {
            Hashtable json = base.ToHashtable(verbose);
            json["rootClassName"] = RootClassName;
            return json;
        }

        /// <summary>
        /// A zip holding the definition as a .less file, or the compiled stylesheet as a .css one.
        /// </summary>
        public void Export(eTabStyleFormat format, Stream output)
        {
            WriteZip(output, format == eTabStyleFormat.Less ? ".less" : ".css", format == eTabStyleFormat.Less ? Definition : GetCompiledDefinition());
        }
    }
}
