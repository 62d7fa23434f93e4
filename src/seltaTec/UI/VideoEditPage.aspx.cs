/*
 * Admin page for one video module: it lists the module's clips in two grids and lets an editor
 * upload a new clip with an optional thumbnail, edit or delete an existing clip, or remove just
 * its thumbnail. Each request reads pageid, mid and itemid from the query string, rebinds the
 * grids, and on the first load of a selected item fills the form from the repository. Uploaded
 * files are stored under the VideoFolder app setting with random names, only the bare file name
 * goes to the database, and a replaced file is deleted only after its successor is written.
 * Successful saves and deletes redirect back to the page, usually without itemid so the form is
 * blank again.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using System.Configuration;
using Brettle.Web.NeatUpload;
using log4net;
using mojoPortal.Web;
using mojoPortal.Business;
using mojoPortal.Web.Controls;
using mojoPortal.Web.Framework;
using Resources;
using System.Drawing;
using zalvaRel;
using seltaTec.Business;

namespace seltaTec.UI
{
    public partial class VideoEditPage : mojoBasePage
    {
        #region Private Members

        /// <summary>
        /// Both start at -1 and are overwritten from the query string in LoadSettings on every
        /// request.
        /// </summary>
        int moduleId = -1;
        int pageId = -1;
        /// <summary>
        /// Guid.Empty means a new clip is being created; any other value selects the clip to edit
        /// or delete.
        /// </summary>
        Guid itemGuid = Guid.Empty;
        readonly DBVideoClip repository = new DBVideoClip();
        /// <summary>
        /// Loaded only by BindEdit on the first request or by the save handler, so on other
        /// postbacks it is null and the click handlers fetch it themselves.
        /// </summary>
        seltaTecClip item;

        protected string DeleteLinkText = VideoResource.ButtonDelete;
        protected string EditLinkText = VideoResource.ButtonEdit;

        /// <summary>
        /// Replaced in LoadSettings; its Width and Height give the bounding box for thumbnails in
        /// SaveImageUrl.
        /// </summary>
        private VideoConfiguration config = new VideoConfiguration();
        #endregion


        #region OnInit

        protected override void OnPreInit(EventArgs e)
        {
            AllowSkinOverride = true;

            base.OnPreInit(e);
        }

        #endregion

        
        /// <summary>
        /// Handlers are attached here so they are in place before Load and the postback events run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Load += new EventHandler(this.Page_Load);
            btnSave.Click += new EventHandler(btnSave_Click);
            gvItems.RowCommand += new GridViewCommandEventHandler(gvItems_RowCommand);
            gvItems.RowDataBound += new GridViewRowEventHandler(gvItems_RowDataBound);
            gvItems.PageIndexChanging += new GridViewPageEventHandler(gvItems_PageIndexChanging);
            btnNew.Click += new EventHandler(btnNew_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnDeleteImg.Click += btnDeleteImg_Click;

            LoadSideContent(false, false, true, true);
        }

        /// <summary>
        /// Removes only the thumbnail: the file is deleted, the image area hidden, and the clip
        /// saved back with an empty ImageURL while its other fields are written back as loaded from
        /// the database.
        /// </summary>
        void btnDeleteImg_Click(object sender, ImageClickEventArgs e)
        {
            if (item == null)
            {
                // On a postback BindEdit has not run, so the clip is fetched by the query-string
                // Guid before DeleteImageFromServer reads item.ImageURL.
                item = repository.GetOne(itemGuid);
            }
            DeleteImageFromServer();
            divImage.Visible = false;
            item.ImageURL = string.Empty;
            repository.Update(item.Guid, item.Name, item.VideoURL, item.ImageURL, item.Description, item.IsPublished);
        }

        /// <summary>
        /// Deletes the clip's video file first, then its record, then redirects without itemid.
        /// </summary>
        void btnDelete_Click(object sender, EventArgs e)
        {
            if (item == null)
            {
                item = repository.GetOne(itemGuid);
            }
            DeleteVideoFromServer(item.VideoURL);
            repository.Delete(itemGuid);
            Refresh(string.Empty);
        }

        /// <summary>
        /// Starting a new clip is just a redirect without itemid, which leaves itemGuid empty and
        /// the form blank.
        /// </summary>
        void btnNew_Click(object sender, EventArgs e)
        {
            Refresh(string.Empty);
        }


        #region Event Handlers

        /// <summary>
        /// LoadSettings must run first: PopulateLabels checks itemGuid for the delete button and
        /// PopulateControls binds the grids by moduleId.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Page.EnableViewState = true;
            LoadSettings();
            PopulateLabels();

            PopulateControls();

        }

        #endregion



        #region Populate UI methods

        private void PopulateControls()
        {
            // The grids are rebound on every request, postbacks included, while the form is filled
            // from the database only on the first request so posted edits are not overwritten.
            BindData();
            if (!Page.IsPostBack)
            {
                BindEdit();
            }

            SetUpJQuery();
        }

        private void BindEdit()
        {
            // With no itemid there is nothing to load and the form stays empty for a new clip.
            if (itemGuid == Guid.Empty) return;

            item = repository.GetOne(itemGuid);
            txtName.Text = item.Name;
            txtDescription.Text = item.Description ?? string.Empty;
            chkPublish.Checked = item.IsPublished;

            divVideo.Visible = true;
            // The stored name is appended directly after the folder setting, e.g. VideoFolder
            // 'videos/' and name 'AB.flv' give ImageSiteRoot + '/videos/AB.flv'.
            string video = ImageSiteRoot + "/" + ConfigurationManager.AppSettings["VideoFolder"] + item.VideoURL;

            hplItem.NavigateUrl = video;
            // The media() call registered in SetUpJQuery turns anchors with class media into
            // embedded players, and the brace part carries the 250 by 250 size it reads.
            hplItem.Attributes.Add("class", "media {width:250, height:250}");

            if (!string.IsNullOrEmpty(item.ImageURL))
            {
                divImage.Visible = true;
                // The thumbnail uses an app-relative ~/ path resolved by the Image control, unlike
                // the video link built from ImageSiteRoot.
                imgView.ImageUrl = "~/" + ConfigurationManager.AppSettings["VideoFolder"] + item.ImageURL;
            }
            else
            {
                divImage.Visible = false;
            }
        }

        #endregion
        
        /// <summary>
        /// Emits the jquery.metadata and jquery.media includes plus a ready handler that converts
        /// every a.media link on the page into a player.
        /// </summary>
        private void SetUpJQuery()
        {
            StringBuilder script = new StringBuilder();

            script.Append("<script src='" + ImageSiteRoot + "/ClientScript/media/jquery.metadata.js' type='text/javascript'></script>");
            script.Append("<script src='" + ImageSiteRoot + "/ClientScript/media/jquery.media.js' type='text/javascript'></script>");
            script.Append("<script type='text/javascript'>");

            script.Append("$(document).ready(function(){");
            script.Append("$('a.media').media();");
            script.Append("});");
            script.Append("</script>");

            // Keyed by module id, so the block is written only once per request for this module.
            if (!Page.ClientScript.IsStartupScriptRegistered("video" + moduleId.ToInvariantString()))
            {
                Page.ClientScript.RegisterStartupScript(typeof(mojoUserControl), "video" + moduleId.ToInvariantString(), script.ToString());
            }
        }

        /// <summary>
        /// Save the videos url for every item. This event handler is called when User clicks save.
        /// </summary>
        void btnSave_Click(object sender, EventArgs e)
        {
            // A new clip requires a video file, while an edit may leave either upload empty, in
            // which case the stored names are kept.
            string file;
            string imageUrl = string.Empty;
            string error = string.Empty;

            if (itemGuid == Guid.Empty)
            {
                // Not editing so it is a new item
                if (!nifVideo.HasFile)
                {
                    lblVideoUrlError.Text = VideoResource.NoFileWarning;
                }
                else
                {
                    // The thumbnail is only processed after the video step succeeds because of the
                    // short-circuit &&; if either step fails the record is not created.
                    if (SaveVideoUrl(ref error, out file)
                        && SaveImageUrl(out imageUrl))
                    {
                        repository.Create(moduleId, txtName.Text, file, imageUrl, txtDescription.Text, chkPublish.Checked);
                        Refresh(string.Empty);
                    }
                    else
                    {
                        // After a thumbnail failure this removes the video just stored; when the
                        // video step failed before moving, file is empty, the path is the folder
                        // itself, File.Exists reports no file and nothing is deleted.
                        DeleteVideoFromServer(file);
                        lblVideoUrlError.Visible = true;
                        // Thumbnail errors are written to lblImageUrlError inside SaveImageUrl, so
                        // only a non-empty video error replaces this label's text.
                        if (error != string.Empty) lblVideoUrlError.Text = error;
                    }
                }
            }
            else
            {
                // Edit
                item = repository.GetOne(itemGuid);

                // item is loaded before the uploads so SaveVideoUrl and SaveImageUrl can delete
                // the files they replace.
                if (!SaveVideoUrl(ref error, out file))
                {
                    lblVideoUrlError.Visible = true;
                    lblVideoUrlError.Text = error;
                    return;
                }

                // The record is still updated when the thumbnail fails, keeping a new video and
                // the text fields; the early return below then leaves the page on the item so the
                // image error stays visible.
                bool imageSaved = SaveImageUrl(out imageUrl);

                // Empty names mean nothing was uploaded, so a text-only edit writes item.VideoURL
                // and item.ImageURL back unchanged.
                file = file == string.Empty ? item.VideoURL : file;
                imageUrl = imageUrl == string.Empty ? item.ImageURL : imageUrl;
                repository.Update(itemGuid, txtName.Text, file, imageUrl
                    , txtDescription.Text, chkPublish.Checked);
                if (!imageSaved) return;
                
                // Reset
                itemGuid = Guid.Empty;
                // itemGuid is cleared and the redirect omits itemid, so the page comes back ready
                // for a new clip.
                Refresh(string.Empty);
            }
        }

        /// <summary>
        /// Sets up a redirect to the edit page for the current page and module; an empty itemID
        /// omits itemid, e.g. pageId 5 and moduleId 12 give .../VideoEdit.aspx?pageid=5&amp;mid=12,
        /// while a Guid appends &amp;itemid=&lt;guid&gt; so BindEdit loads that clip.
        /// </summary>
        private void Refresh(string itemID)
        {
            if (itemID == string.Empty)
            {
                WebUtils.SetupRedirect(this, SiteRoot + "/VideoClip/Admin/VideoEdit.aspx?pageid=" +
                    pageId.ToInvariantString() + "&mid=" + moduleId.ToInvariantString());
            }
            else
            {
                WebUtils.SetupRedirect(this, SiteRoot + "/VideoClip/Admin/VideoEdit.aspx?pageid=" +
                    pageId.ToInvariantString() + "&mid=" + moduleId.ToInvariantString()
                    + "&itemid=" + itemID);
            }
        }


        private void LoadSettings()
        {
            // The fallback passed for pageid is moduleId, which still holds its initial -1 here
            // because mid is read on the next line.
            pageId = WebUtils.ParseInt32FromQueryString("pageid", moduleId);
            moduleId = WebUtils.ParseInt32FromQueryString("mid", true, moduleId);
            // A missing itemid leaves Guid.Empty, meaning a new clip.
            itemGuid = WebUtils.ParseGuidFromQueryString("itemid", itemGuid);

            pnlContainer.ModuleId = moduleId;

            // Settings of the module named by mid build the configuration used to size thumbnails.
            Hashtable settings = ModuleSettings.GetModuleSettings(moduleId);
            config = new VideoConfiguration(settings);
        }

        /// <summary>
        /// Fetches the module's clips once and binds the same list to both grids; paging is
        /// switched on only when the count exceeds one page, e.g. 12 clips with PageSize 10 page, 8
        /// clips do not.
        /// </summary>
        private void BindData()
        {
            List<seltaTecClip> items = repository.GetAll(moduleId);

            gvItems.AllowPaging = items.Count > gvItems.PageSize;
            gvItems.DataSource = items;
            gvItems.DataBind();

            radGrid.DataSource = items;
            radGrid.DataBind();
        }

        private void PopulateLabels()
        {
            Title = SiteUtils.FormatPageTitle(siteSettings, VideoResource.VideoEditPage);
            ltrTitle.Text = VideoResource.VideoEditPage;
            chkPublish.Text = VideoResource.CheckBoxPublished;
            btnSave.Text = VideoResource.ButtonSave;
            btnNew.Text = VideoResource.ButtonNew;
            btnDelete.Text = VideoResource.ButtonDelete;
            // The default label text lists the allowed extensions and maximum size from app
            // settings; the save path overwrites it with a specific error.
            lblVideoUrlError.Text = VideoResource.ImageUrlErrorLabel + ConfigurationManager.AppSettings["AllowedVideoFileExtensions"] +
            " -- " + VideoResource.ImageUrlErrorLabelFileSize + ConfigurationManager.AppSettings["AllowedVideoSize"] + " KB";
            lblImageUrlError.Text = VideoResource.ImageUrlErrorLabel + ConfigurationManager.AppSettings["AllowedImageFileExtensions"] +
                " -- " + VideoResource.ImageUrlErrorLabelFileSize + ConfigurationManager.AppSettings["AllowedImageSize"] + " KB";
            
            // Gridview Languages
            gvItems.Columns[0].HeaderText = VideoResource.LabelName;
            gvItems.Columns[1].HeaderText = VideoResource.LabelDescription;

            // The save button shows a wait text after the click, and its postback script is passed
            // along so the click still posts back.
            UIHelper.DisableButtonAfterClick(
                btnSave,
                VideoResource.ButtonPleaseWait,
                Page.ClientScript.GetPostBackEventReference(btnSave, string.Empty));

            // Delete is offered, with a confirm prompt, only when an existing clip is selected.
            if (itemGuid != Guid.Empty)
            {
                btnDelete.Visible = true;
                Utilities.AddConfirmButton(btnDelete, VideoResource.DeleteConfirmWarning);
            }

            lblVideoUrlError.ForeColor = Color.Blue;
            lblImageUrlError.ForeColor = Color.Blue;
            btnDeleteImg.ImageUrl = "~/Data/SiteImages/delete.gif";
            btnDeleteImg.ToolTip = VideoResource.ButtonDelete;

            // Ties the NeatUpload progress bar to the save button so it shows while the files are
            // posted.
            npbVideo.AddTrigger(btnSave);
        }

        /// <summary>
        /// Returns true both when a valid video was stored and when no file was chosen; in the
        /// second case fileName stays empty, which btnSave_Click reads as keeping the stored video,
        /// and on false the message is placed in error.
        /// </summary>
        private bool SaveVideoUrl(ref string error, out string fileName)
        {
            bool result = false;
            fileName = string.Empty;
            try
            {
                if (nifVideo.FileName.Trim().Length > 0)
                {
                    // Get information about the uploaded file.
                    string fileExt = Path.GetExtension(nifVideo.FileName);
                    // Integer division happens before the conversion to double, so 2047 bytes
                    // count as 1 KB and anything under 1024 bytes as 0.
                    double fileSize = nifVideo.ContentLength / 1024;

                    if (!Utilities.IsValidFileExtension(fileExt, "AllowedVideoFileExtensions"))
                    {
                        // Show error message and return false if file extension does not allow
                        error = VideoResource.ImageUrlErrorFileExtension;
                        return false;
                    }
                    if (!Utilities.IsValidFileSize(fileSize, "AllowedVideoSize"))
                    {
                        error = VideoResource.ImageUrlErrorFileSize + ConfigurationManager.AppSettings["AllowedVideoSize"] + " KB";
                        return false;
                    }

                    string serverFolder = Server.MapPath("~/" + ConfigurationManager.AppSettings["VideoFolder"]);
                    //generate a unique (random) file name to save the uploaded video as  
                    string uniqueName = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                    // The full path is needed only for the move; fileName is reset to the bare
                    // name afterwards because the database and URLs store names relative to
                    // VideoFolder.
                    fileName = serverFolder + uniqueName + fileExt;
                    //move the file from the temp folder to the media folder
                    nifVideo.MoveTo(fileName, MoveToOptions.Overwrite);

                    // return string file name
                    fileName = uniqueName + fileExt;

                    // The old video is deleted only after the new one has been moved in, so a
                    // rejected upload keeps it; when creating, item is null and nothing is
                    // deleted.
                    if (item != null && !string.IsNullOrEmpty(item.VideoURL))
                    {
                        DeleteVideoFromServer(item.VideoURL);
                    }
                    result = true;
                }
                else
                {
                    // Don't upload file. return true
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed move, becomes a false result with its message in
                // error.
                error = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Same contract as SaveVideoUrl, except errors go straight to lblImageUrlError; the
        /// thumbnail is rescaled to the configured box before it is written.
        /// </summary>
        private bool SaveImageUrl(out string fileName)
        {
            bool result = false;
            int intResizedW = 0, intResizedH = 0;
            fileName = string.Empty;
            try
            {
                if (nuImageUrl.HasFile && nuImageUrl.ContentLength > 0)
                {
                    // Get information about the uploaded file.
                    string fileExt = Path.GetExtension(nuImageUrl.FileName);
                    // Same truncation as for the video: 1500 bytes count as 1 KB.
                    double fileSize = nuImageUrl.ContentLength / 1024;

                    if (!Utilities.IsValidFileExtension(fileExt, "AllowedImageFileExtensions"))
                    {
                        // Show error message and return false if file extension does not allow
                        lblImageUrlError.Text = VideoResource.ImageUrlErrorFileExtension;
                        return false;
                    }
                    if (!Utilities.IsValidFileSize(fileSize, "AllowedImageSize"))
                    {
                        lblImageUrlError.Text = VideoResource.ImageUrlErrorFileSize + ConfigurationManager.AppSettings["AllowedImageSize"] + " KB";
                        return false;
                    }

                    string serverFolder = Server.MapPath("~/" + ConfigurationManager.AppSettings["VideoFolder"]);
                    string uniqueName = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                    // The image is decoded from the upload stream, which is then closed; a file
                    // that is not an image throws here and ends in the catch block.
                    System.Drawing.Image objImage = System.Drawing.Image.FromStream(nuImageUrl.FileContent);
                    nuImageUrl.FileContent.Close();
                    //widht and height for small image
                    int smallImageWidth = (config.Width > 0) ? config.Width : 250;
                    int smallImageHeight = (config.Height > 0) ? config.Height : 200;
                    // ResizeImage fills intResizedW and intResizedH; when the height is left at 0
                    // the image is saved at its original size instead.
                    Utilities.ResizeImage(ref intResizedW, ref intResizedH, smallImageWidth, smallImageHeight, objImage.Width, objImage.Height);
                    fileName = serverFolder + uniqueName + fileExt;
                    //resizing image
                    if (intResizedH != 0)
                    {
                        using (var p = new Bitmap(objImage, intResizedW, intResizedH))
                        {
                            // The copy is saved in the format the upload was decoded from.
                            p.Save(fileName, objImage.RawFormat);
                        }
                    }
                    else
                    {
                        using (var p = new Bitmap(objImage, objImage.Width, objImage.Height))
                        {
                            p.Save(fileName, objImage.RawFormat);
                        }
                    }
                    objImage.Dispose();
                    fileName = uniqueName + fileExt;

                    // Delete old file
                    if (item != null && !string.IsNullOrEmpty(item.ImageURL))
                    {
                        // The old thumbnail goes only after the new one is written;
                        // DeleteImageFromServer reads item.ImageURL, which still holds the old
                        // name here.
                        DeleteImageFromServer();
                    }
                    result = true;
                }
                else
                {
                    // Don't upload file. return true
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as an undecodable image, show their message and leave the
                // result false.
                lblImageUrlError.Visible = true;
                lblImageUrlError.Text = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Builds the physical path from the application root, VideoFolder and item.ImageURL, so
        /// item must already be set; forward slashes are turned into backslashes, and a missing
        /// file is ignored.
        /// </summary>
        private void DeleteImageFromServer()
        {
            string filePath = Request.PhysicalApplicationPath + ConfigurationManager.AppSettings["VideoFolder"] + item.ImageURL;
            filePath = filePath.Replace("/", "\\");

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Same path rule for a given name; with an empty name the path is the folder itself, which
        /// File.Exists reports as absent, so nothing is deleted.
        /// </summary>
        private void DeleteVideoFromServer(string videoURL)
        {
            string filePath = Request.PhysicalApplicationPath + ConfigurationManager.AppSettings["VideoFolder"] + videoURL;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// CommandArgument carries the clip Guid; EditItem redirects with it as itemid so BindEdit
        /// loads that clip, and DeleteItem removes the video file and record, then reloads the
        /// current URL.
        /// </summary>
        void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName.Equals("EditItem"))
            {
                // Edit Item
                itemGuid = new Guid(e.CommandArgument.ToString());
                Refresh(itemGuid.ToString());
            }
            else if (e.CommandName.Equals("DeleteItem"))
            {
                // Delete Item
                itemGuid = new Guid(e.CommandArgument.ToString());

                // On a postback item is normally null, so the clip is fetched by the Guid from the
                // row before its VideoURL is read.
                if (item == null || item.VideoURL == null)
                {
                    item = repository.GetOne(itemGuid);
                }
                DeleteVideoFromServer(item.VideoURL);
                repository.Delete(itemGuid);
                WebUtils.SetupRedirect(this, Request.RawUrl);
            }
        }

        void gvItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The full list is rebound so the grid can slice out the new page.
            gvItems.PageIndex = e.NewPageIndex;
            BindData();
        }

        void gvItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows have no delete button, so only data rows get the
            // confirm prompt.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                ImageButton deleteButton = e.Row.FindControl("ibtnDelete") as ImageButton;
                Utilities.AddConfirmButton(deleteButton, VideoResource.DeleteConfirmWarning);
            }
        }

        /// <summary>
        /// Handle null reference errors from Recaptcha on postback gracefully.
        /// </summary>
        protected override void OnError(EventArgs e)
        {
            Exception ex = Server.GetLastError();
            // Only a NullReferenceException during a postback whose stack trace mentions Recaptcha
            // is cleared and answered with a reload of the same URL; any other error is left as it
            // is.
            if (ex != null && ex is NullReferenceException && this.Page.IsPostBack)
            {
                if (ex.StackTrace.Contains("Recaptcha"))
                {
                    Server.ClearError();
                    WebUtils.SetupRedirect(this, Request.RawUrl);
                }
            }
        }
    }
}
