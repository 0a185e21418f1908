// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Layout
{
    /// <summary>
    /// The common part of tab styles and chart templates: a named definition (text) that applies
    /// to tables, themes or charts, exported as a zip that holds it as one file.
    /// </summary>
    public abstract class LayoutItem : DbEntity
    {
        protected LayoutItem(DbObjectComposite row) : base(row)
        {
        }

        public string Definition
        {
            get { return Row.GetString("Definition"); }
            set { Row["Definition"] = value; }
        }

        public int ApplyTo
        {
            get { return Row.GetInt("ApplyTo"); }
            set { Row["ApplyTo"] = value; }
        }

        public string ToJSON(bool verbose)
        {
            return JSON.JsonEncode(ToHashtable(verbose));
        }

        public virtual Hashtable ToHashtable(bool verbose)
        {
            Hashtable json = new Hashtable { { "id", Id }, { "name", Name }, { "applyTo", ApplyTo }, { "createdBy", CreatedBy }, { "isDeleted", IsDeleted } };
            if (verbose)
            {
                json["definition"] = Definition;
            }
            return json;
        }

        /// <summary>
        /// Writes a zip holding the content as one UTF-8 file named after the item.
        /// </summary>
        protected void WriteZip(Stream output, string extension, string content)
        {
            string name = new string(Name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Trim();
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry((name == string.Empty ? GetType().Name : name) + extension).Open(), new UTF8Encoding(false)))
            {
                writer.Write(content);
            }
            zip.WriteTo(output);
        }
    }
}
