// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Assets
{
    /// <summary>
    /// An uploaded file over its row of the Resources table: GUID, name, file name, type and
    /// content (LONGBLOB). Resources.aspx serves it by GUID.
    /// </summary>
    public class Resource : DbEntity, IResource
    {
        public Resource(DbObjectComposite row) : base(row)
        {
        }

        public string GUID { get { return Row.GetString("GUID"); } }
        public string FileName { get { return Row.GetString("FileName"); } }
        public eResourceType Type { get { return (eResourceType)Row.GetInt("Type"); } }

        private byte[] Bytes { get { return Row["Content"] as byte[]; } }

        /// <summary>
        /// The content as UTF-8 text.
        /// </summary>
        public string Content
        {
            get { return Bytes == null ? string.Empty : Encoding.UTF8.GetString(Bytes); }
        }

        public Stream GetStream()
        {
            return Bytes == null ? null : new MemoryStream(Bytes, false);
        }

        public string GetMimeType()
        {
            return MimeMapping.GetMimeMapping(FileName);
        }

        /// <summary>
        /// Takes the file's content, name and type; an unnamed resource takes the file's name.
        /// </summary>
        public void SetFile(string fileName, Stream content)
        {
            MemoryStream bytes = new MemoryStream();
            content.CopyTo(bytes);
            fileName = Path.GetFileName(fileName);
            Row["FileName"] = fileName;
            Row["Content"] = bytes.ToArray();
            Row["Type"] = (int)(fileName.EndsWith(".xap", StringComparison.OrdinalIgnoreCase) ? eResourceType.SilverlightXap
                : GetMimeType().StartsWith("image/") ? eResourceType.Image : eResourceType.File);
            if (string.IsNullOrEmpty(Name))
            {
                Name = fileName;
            }
        }

        /// <summary>
        /// A resource is its file: one without content is not saved.
        /// </summary>
        public override bool Save()
        {
            return Bytes == null ? Fail("error.expectedResourceFile") : base.Save();
        }

        public string ToJSON(bool verbose)
        {
            return JSON.JsonEncode(ToHashtable(verbose));
        }

        public Hashtable ToHashtable(bool verbose)
        {
            Hashtable resource = new Hashtable { { "id", Id }, { "guid", GUID }, { "name", Name }, { "fileName", FileName } };
            if (verbose)
            {
                resource["type"] = Type.ToString();
                resource["mimeType"] = GetMimeType();
                resource["size"] = Bytes == null ? 0 : Bytes.Length;
                resource["createdBy"] = CreatedBy;
                resource["isDeleted"] = IsDeleted;
            }
            return resource;
        }
    }
}
