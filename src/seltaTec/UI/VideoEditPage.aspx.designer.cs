namespace seltaTec.UI
{
    public partial class VideoEditPage
    {
        protected global::mojoPortal.Web.UI.ModulePanel pnlContainer;
        protected global::mojoPortal.Web.UI.mojoPanel mp1;
        protected global::mojoPortal.Web.Controls.CornerRounderTop ctop1;
        protected global::System.Web.UI.WebControls.Literal ltrTitle;
        protected global::Telerik.Web.UI.RadGrid radGrid;
        protected global::mojoPortal.Web.Controls.mojoGridView gvItems;
        protected global::mojoPortal.Web.Controls.SiteLabel lblName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvName;
        protected global::mojoPortal.Web.Controls.SiteLabel lblDescription;
        protected global::System.Web.UI.WebControls.TextBox txtDescription;
        protected global::mojoPortal.Web.Controls.SiteLabel lblVideoItem;
        protected global::Brettle.Web.NeatUpload.InputFile nifVideo;
        protected global::Brettle.Web.NeatUpload.ProgressBar npbVideo;
        protected global::System.Web.UI.WebControls.Label lblVideoUrlError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divVideo;
        protected global::System.Web.UI.WebControls.HyperLink hplItem;
        protected global::mojoPortal.Web.Controls.SiteLabel lblImageThumbnail;
        protected global::Brettle.Web.NeatUpload.InputFile nuImageUrl;
        protected global::System.Web.UI.WebControls.Label lblImageUrlError;
        protected global::System.Web.UI.UpdatePanel updImgDel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divImage;
        protected global::mojoPortal.Web.Controls.SiteLabel lblCurrentImage;
        protected global::System.Web.UI.WebControls.Image imgView;
        protected global::System.Web.UI.WebControls.ImageButton btnDeleteImg;
        protected global::System.Web.UI.WebControls.CheckBox chkPublish;
        protected global::mojoPortal.Web.UI.mojoButton btnSave;
        protected global::mojoPortal.Web.UI.mojoButton btnNew;
        protected global::mojoPortal.Web.UI.mojoButton btnDelete;
        protected global::mojoPortal.Web.Controls.CornerRounderBottom cbottom1;
    }
}
