// Stand-ins for two outside control libraries that can't be had: Telerik.Web.UI's RadGrid and
// Brettle.Web.NeatUpload's upload controls, written from this feature's calls only.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>Binds its DataSource and shows one column per property of the rows.</summary>
    public class RadGrid : GridView { }
}

namespace Brettle.Web.NeatUpload
{
    public enum MoveToOptions { None, Overwrite }

    /// <summary>A file input: takes its file from the posted request and makes the form post multipart.</summary>
    public class InputFile : WebControl
    {
        public InputFile() : base(HtmlTextWriterTag.Input) { }

        HttpPostedFile PostedFile { get { return Page.Request.Files[UniqueID]; } }

        public bool HasFile { get { return PostedFile != null && PostedFile.FileName.Length > 0; } }
        public string FileName { get { return HasFile ? Path.GetFileName(PostedFile.FileName) : string.Empty; } }
        public int ContentLength { get { return HasFile ? PostedFile.ContentLength : 0; } }
        public Stream FileContent { get { return PostedFile.InputStream; } }

        public void MoveTo(string path, MoveToOptions options)
        {
            if (options != MoveToOptions.Overwrite && File.Exists(path)) throw new IOException(path + " exists.");
            PostedFile.SaveAs(path);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.Form.Enctype = "multipart/form-data";
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>Upload progress needs the library's upload module: the stand-in shows none.</summary>
    public class ProgressBar : WebControl
    {
        public void AddTrigger(Control trigger) { }
    }
}
