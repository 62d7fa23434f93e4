/*
 * Renders one video module on a public page: it takes the module's latest clip and writes a
 * startup script that sets up a jwplayer in pnlVideo with the configured size, autostart and
 * thumbnail. Depending on the settings it also adds a drop-down of all clips and a label list from
 * GetVideos, and the script rebuilds the player when the selection changes or a label is clicked.
 * Page_Load runs settings, labels, binding and then the script, because the script needs both the
 * configuration and the clip found during binding.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using seltaTec.Business;
using mojoPortal.Web.Framework;
using mojoPortal.Web.UI;
using mojoPortal.Business;
using Resources;

namespace seltaTec.UI
{
    public partial class VideoModule : mojoPortal.Web.SiteModuleControl
    {
        protected VideoConfiguration config = new VideoConfiguration();
        readonly DBVideoClip repository = new DBVideoClip();
        /// <summary>
        /// Replaced by GetLatest in BindListVideo, which can leave it null when the module has no
        /// clips; SetUpJQuery then writes no script.
        /// </summary>
        seltaTecClip item = new seltaTecClip();

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Load += new EventHandler(this.Page_Load);

            // With view state off, the dynamic list controls are rebuilt from the repository on
            // every request.
            EnableViewState = false;
        }

        #endregion

        protected virtual void Page_Load(object sender, EventArgs e)
        {
            LoadSettings();
            PopulateLabels();
            PopulateControls();

            SetUpJQuery();
        }

        #region Helper Methods

        private void SetUpJQuery()
        {
            // No clip means no player and no handlers.
            if (item == null) return;

            // Stored names are appended directly to this base, e.g. folder 'videos/' and name
            // 'AB.flv' give ImageSiteRoot + '/videos/AB.flv'.
            string video = ImageSiteRoot + "/" + ConfigurationManager.AppSettings["VideoFolder"];
            StringBuilder script = new StringBuilder();

            script.Append("<script src='" + ImageSiteRoot + "/ClientScript/media/jwplayer.js' type='text/javascript'></script>");
            script.Append("<script type='text/javascript'>");

            script.Append("jwplayer('" + pnlVideo.ClientID + "').setup({");
            script.Append("'flashplayer': '" + ImageSiteRoot + "/mediaplayer.swf',");
            script.Append("'id': 'playerID',");
            if (config.AutoStart)
            {
                // The trailing comma is needed because width, height and file always follow.
                script.Append("'autostart': 'true',");
            }
            script.Append("'width': '" + config.Width + "',");
            script.Append("'height': '" + config.Height + "',");
            // The URL is JavaScript-string encoded so a quote in a stored name does not end the
            // literal.
            script.Append("'file': '" + HttpUtility.JavaScriptStringEncode(video + item.VideoURL) + "'");
            // The image entry brings its own leading comma and is added only when a thumbnail name
            // is stored.
            if (item.ImageURL != string.Empty)
            {
                script.Append(",'image': '" + HttpUtility.JavaScriptStringEncode(video + item.ImageURL) + "'");
            }
            script.Append("});");

            script.Append("$(document).ready(function(){");
            // Drop-down mode rebuilds the player with the selected option's value, which
            // BindListVideo sets to the clip's VideoURL, and uses ClickAutoStart rather than
            // AutoStart.
            if (config.UseDropDownList)
            {
                script.Append("$('.listvideo" + ModuleId.ToInvariantString() + "').change(function(){");
                script.Append("jwplayer('" + pnlVideo.ClientID + "').setup({");
                script.Append("'flashplayer': '" + ImageSiteRoot + "/mediaplayer.swf',");
                script.Append("'id': 'playerID',");
                script.Append("'width': '" + config.Width + "',");
                script.Append("'height': '" + config.Height + "',");
                if (config.ClickAutoStart)
                {
                    script.Append("'autostart': 'true',");
                }
                // The path is joined in the browser: the folder URL from the server plus the
                // option value.
                script.Append("'file': '" + video + "' +$(this).val() + ''");
                script.Append("});");
                script.Append("});");
            }
            // List mode reads the relvideo and relimage attributes written on each label, rebuilds
            // the player, and moves the selected class to the clicked label after clearing it on
            // videoitem elements under .moduleN.
            if (config.UseList)
            {
                script.Append("$('.video" + ModuleId.ToInvariantString() + "').click(function(){");
                script.Append("jwplayer('" + pnlVideo.ClientID + "').setup({");
                script.Append("'flashplayer': '" + ImageSiteRoot + "/mediaplayer.swf',");
                script.Append("'id': 'playerID',");
                script.Append("'width': '" + config.Width + "',");
                script.Append("'height': '" + config.Height + "',");
                if (config.ClickAutoStart)
                {
                    script.Append("'autostart': 'true',");
                }
                script.Append("'file': '" + video + "' + $(this).attr('relvideo') + '',");
                script.Append("'image': '" + video + "' + $(this).attr('relimage') + ''");
                script.Append("});");
                script.Append("$('.module" + ModuleId.ToInvariantString() + " .videoitem').removeClass('selected');");
                script.Append("$(this).addClass('selected');");
                script.Append("});");
            }
            script.Append("});");
            script.Append("</script>");

            // Keyed by module id, so two video modules on one page each register their own script
            // and a repeated call adds nothing.
            if (!Page.ClientScript.IsStartupScriptRegistered(typeof(Page), "video" + ModuleId.ToInvariantString()))
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "video" + ModuleId.ToInvariantString(), script.ToString());
            }
        }
        #endregion

        #region PopulateControls

        private void PopulateControls()
        {
            BindListVideo();
        }

        private void BindListVideo()
        {
            item = repository.GetLatest(ModuleId);
            // An empty module gets neither the drop-down nor the list.
            if (item == null) return;

            if (config.UseDropDownList)
            {
                // The CSS class carries the module id so the change handler in the script binds
                // only to this module's drop-down.
                var listVideoItem = new DropDownList
                {
                    DataSource = repository.GetAll(ModuleId),
                    DataTextField = "Name",
                    DataValueField = "VideoURL",
                    CssClass = "listvideo" + ModuleId.ToInvariantString()
                };
                listVideoItem.DataBind();

                placeHolder.Controls.Add(listVideoItem);
            }
            // Both modes can be on at once; the label list is then added after the drop-down.
            if (!config.UseList) return;

            List<seltaTecClip> items = repository.GetVideos(ModuleId, config.NumberVideo);
            bool firstVideo = true;
            foreach (seltaTecClip clip in items)
            {
                Label videoItem;
                // Only the first label starts with the selected class.
                if (firstVideo)
                {
                    videoItem = new Label();
                    videoItem.CssClass = "videoitem selected video" + ModuleId;
                    videoItem.Text = clip.Name;
                    firstVideo = false;
                }
                else
                {
                    videoItem = new Label();
                    videoItem.CssClass = "videoitem video" + ModuleId;
                    videoItem.Text = clip.Name;
                }
                // These attributes carry the stored names that the click handler joins to the
                // folder URL.
                videoItem.Attributes.Add("relvideo", clip.VideoURL);
                videoItem.Attributes.Add("relimage", clip.ImageURL);
                placeHolder.Controls.Add(videoItem);
            }
        }

        #endregion

        protected virtual void PopulateLabels()
        {
            Title1.EditUrl = SiteRoot + "/VideoClip/Admin/VideoEdit.aspx";
            Title1.EditText = VideoResource.EditPage;

            // Adds a per-module content class, e.g. ' content12' for module 12.
            pnlContent.CssClass += " content" + ModuleId.ToInvariantString();
        }

        
        protected virtual void LoadSettings()
        {
            pnlContainer.ModuleId = ModuleId;

            config = new VideoConfiguration(Settings);
            // A non-empty instance class is appended after a space, e.g. 'red' adds ' red'.
            if (!config.InstanceCssClass.Equals(string.Empty))
            {
                pnlContainer.CssClass += " " + config.InstanceCssClass;
            }

            // Without a module configuration the title and description stay unset.
            if (ModuleConfiguration == null) return;

            Title = ModuleConfiguration.ModuleTitle;
            Description = ModuleConfiguration.FeatureName;
        }
    }
}
