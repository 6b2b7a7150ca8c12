// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadUpload and
// RadAsyncUpload as plain file inputs posted with the form (which they switch to
// multipart/form-data), and the UploadedFile(s) they give back from Request.Files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A file posted through RadUpload or RadAsyncUpload.</summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile file;
        internal UploadedFile(HttpPostedFile file) { this.file = file; }

        /// <summary>The file name as the browser sent it (possibly with a client path).</summary>
        public string FileName => file.FileName;
        public string ContentType => file.ContentType;
        public long ContentLength => file.ContentLength;
        public Stream InputStream => file.InputStream;

        /// <summary>The name without any client path, e.g. "a.dll".</summary>
        public string GetName()
        {
            string n = file.FileName ?? string.Empty;
            int cut = Math.Max(n.LastIndexOf('\\'), n.LastIndexOf('/'));
            return cut >= 0 ? n.Substring(cut + 1) : n;
        }

        /// <summary>The extension with its dot, e.g. ".dll" ("" when there is none).</summary>
        public string GetExtension() => Path.GetExtension(GetName());
        public string GetNameWithoutExtension() => Path.GetFileNameWithoutExtension(GetName());
        public void SaveAs(string fileName) => file.SaveAs(fileName);
        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException("The file '" + fileName + "' exists.");
            file.SaveAs(fileName);
        }
    }

    public class UploadedFileCollection : IEnumerable<UploadedFile>
    {
        private readonly List<UploadedFile> files;
        internal UploadedFileCollection(List<UploadedFile> files) { this.files = files; }
        public int Count => files.Count;
        public UploadedFile this[int index] => files[index];
        public IEnumerator<UploadedFile> GetEnumerator() => files.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => files.GetEnumerator();
    }

    /// <summary>The uploads' common part: one &lt;input type="file" name=UniqueID&gt; (with
    /// "multiple" unless MaxFileInputsCount is 1); UploadedFiles are the non-empty files posted
    /// under that name, at most MaxFileInputsCount (0 = no limit), filtered by
    /// AllowedFileExtensions and MaxFileSize when set.</summary>
    public abstract class RadUploadBase : RadWebControl
    {
        private UploadedFileCollection uploaded;

        protected RadUploadBase() : base(HtmlTextWriterTag.Span) { }

        public int MaxFileInputsCount { get; set; }
        /// <summary>Accepted from markup and ignored (one input is rendered).</summary>
        public int InitialFileInputsCount { get; set; } = 1;
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] AllowedFileExtensions { get; set; } = new string[0];
        /// <summary>Largest accepted file in bytes (0 = any size).</summary>
        public long MaxFileSize { get; set; }

        public UploadedFileCollection UploadedFiles
        {
            get
            {
                if (uploaded != null) return uploaded;
                var list = new List<UploadedFile>();
                HttpFileCollection files = Context?.Request.Files;
                if (files != null)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        if (files.GetKey(i) != UniqueID) continue;
                        HttpPostedFile f = files[i];
                        if (f == null || string.IsNullOrEmpty(f.FileName)) continue;
                        var u = new UploadedFile(f);
                        if (AllowedFileExtensions.Length > 0 && !AllowedFileExtensions.Any(x => string.Equals(x.Trim(), u.GetExtension(), StringComparison.OrdinalIgnoreCase))) continue;
                        if (MaxFileSize > 0 && u.ContentLength > MaxFileSize) continue;
                        if (MaxFileInputsCount > 0 && list.Count >= MaxFileInputsCount) break;
                        list.Add(u);
                    }
                }
                return uploaded = new UploadedFileCollection(list);
            }
        }

        protected override string BaseCssClass => "RadUpload";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page?.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_file");
            if (MaxFileInputsCount != 1) writer.AddAttribute("multiple", "multiple");
            if (AllowedFileExtensions.Length > 0) writer.AddAttribute("accept", string.Join(",", AllowedFileExtensions.Select(x => x.Trim())));
            if (!IsEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }

    public class RadUpload : RadUploadBase
    {
        /// <summary>Accepted from markup and ignored.</summary>
        public string ControlObjectsVisibility { get; set; }
    }

    public class RadAsyncUpload : RadUploadBase
    {
        /// <summary>Accepted from markup and ignored (files come with the form post).</summary>
        public string TargetFolder { get; set; }
        public string TemporaryFolder { get; set; }
        public string MultipleFileSelection { get; set; }
    }
}
