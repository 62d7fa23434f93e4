// Stand-in for the CMS host's (mojoPortal.*) base classes, controls and helpers: only what this
// feature calls, written from its calls, not the host's code.
using System;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using mojoPortal.Business;
using mojoPortal.Web.Framework;

namespace mojoPortal.Web
{
    public class mojoUserControl : UserControl
    {
        public string SiteRoot { get { return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/'); } }
        public string ImageSiteRoot { get { return SiteRoot; } }
    }

    public class SiteModuleControl : mojoUserControl
    {
        public int ModuleId { get; set; }
        public Module ModuleConfiguration { get; set; }
        public Hashtable Settings { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class mojoBasePage : Page
    {
        protected SiteSettings siteSettings = new SiteSettings();
        public bool AllowSkinOverride { get; set; }
        public string SiteRoot { get { return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/'); } }
        public string ImageSiteRoot { get { return SiteRoot; } }

        /// <summary>The stand-in has no side columns to show.</summary>
        public void LoadSideContent(bool includeLeft, bool includeRight, bool includeTop, bool includeBottom) { }
    }

    public static class SiteUtils
    {
        public static string FormatPageTitle(SiteSettings siteSettings, string topicTitle)
        {
            return topicTitle + " - " + siteSettings.SiteName;
        }
    }

    public static class UIHelper
    {
        public static void DisableButtonAfterClick(Button button, string waitText, string postBackEventReference)
        {
            button.Attributes.Add("onclick", "this.value='" + waitText.Replace("'", "\\'") + "';this.disabled=true;" + postBackEventReference + ";");
        }
    }
}

namespace mojoPortal.Web.Framework
{
    public static class WebUtils
    {
        public static int ParseInt32FromHashtable(Hashtable settings, string key, int defaultValue)
        {
            int value;
            return settings.Contains(key) && int.TryParse(settings[key].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static bool ParseBoolFromHashtable(Hashtable settings, string key, bool defaultValue)
        {
            bool value;
            return settings.Contains(key) && bool.TryParse(settings[key].ToString(), out value) ? value : defaultValue;
        }

        public static int ParseInt32FromQueryString(string key, int defaultValue)
        {
            return ParseInt32FromQueryString(key, false, defaultValue);
        }

        public static int ParseInt32FromQueryString(string key, bool useInvariantCulture, int defaultValue)
        {
            int value;
            return int.TryParse(HttpContext.Current.Request.QueryString[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static Guid ParseGuidFromQueryString(string key, Guid defaultValue)
        {
            Guid value;
            return Guid.TryParse(HttpContext.Current.Request.QueryString[key], out value) ? value : defaultValue;
        }

        public static void SetupRedirect(Control control, string url)
        {
            control.Page.Response.Redirect(url, false);
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        public static string ToInvariantString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace mojoPortal.Web.UI
{
    /// <summary>The module's outer panel: renders the class module{ModuleId} that scripts select.</summary>
    public class ModulePanel : mojoPanel
    {
        public int ModuleId { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            string cssClass = CssClass;
            CssClass = ("module" + ModuleId.ToInvariantString() + " " + cssClass).Trim();
            base.AddAttributesToRender(writer);
            CssClass = cssClass;
        }
    }

    /// <summary>
    /// A panel that doesn't indent what it holds: Mono's writer indents a textarea's text, which
    /// the browser would post back with the tabs.
    /// </summary>
    public class mojoPanel : Panel
    {
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            base.RenderBeginTag(writer);
            writer.Indent--;
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.Indent++;
            base.RenderEndTag(writer);
        }
    }

    public class mojoButton : Button { }

    /// <summary>The module's title with its Edit link (pageid and mid added to EditUrl).</summary>
    public class ModuleTitleControlCustom : WebControl
    {
        public string EditUrl { get; set; }
        public string EditText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            var module = (SiteModuleControl)NamingContainer;
            writer.Write("<h2 class=\"moduletitle\">" + HttpUtility.HtmlEncode(module.Title));
            if (!string.IsNullOrEmpty(EditUrl))
            {
                string url = EditUrl + "?pageid=" + module.ModuleConfiguration.PageId.ToInvariantString() + "&mid=" + module.ModuleId.ToInvariantString();
                writer.Write(" <a class=\"ModuleEditLink\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + HttpUtility.HtmlEncode(EditText) + "</a>");
            }
            writer.Write("</h2>");
        }
    }
}

namespace mojoPortal.Web.Controls
{
    /// <summary>Rounded corners are left to the skin: the stand-in renders nothing.</summary>
    public class CornerRounderTop : Control { }

    public class CornerRounderBottom : Control { }

    public class mojoGridView : GridView { }

    /// <summary>A label whose text is the ConfigKey entry of the ResourceFile global resources.</summary>
    public class SiteLabel : Label
    {
        public string ConfigKey { get; set; }
        public string ResourceFile { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Text = Convert.ToString(HttpContext.GetGlobalResourceObject(ResourceFile, ConfigKey));
        }
    }
}
