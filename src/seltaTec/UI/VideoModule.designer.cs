namespace seltaTec.UI
{
    public partial class VideoModule
    {
        protected global::mojoPortal.Web.UI.ModulePanel pnlContainer;
        protected global::mojoPortal.Web.UI.mojoPanel mp1;
        protected global::mojoPortal.Web.Controls.CornerRounderTop ctop1;
        protected global::System.Web.UI.WebControls.Panel pnlWrapper;
        protected global::mojoPortal.Web.UI.ModuleTitleControlCustom Title1;
        protected global::mojoPortal.Web.UI.mojoPanel MojoPanel1;
        protected global::System.Web.UI.WebControls.Panel pnlContent;
        protected global::System.Web.UI.WebControls.Panel pnlVideo;
        protected global::System.Web.UI.WebControls.PlaceHolder placeHolder;
        protected global::mojoPortal.Web.Controls.CornerRounderBottom cbottom1;
    }
}
