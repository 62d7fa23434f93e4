// Stand-in for the CMS host (mojoPortal.*): written from this feature's calls, not the host's code.
// Keeps modules, their settings, content metadata and friendly URLs in the site's SQLite database,
// creates that database from the shipped schemas on first start, shows a page's modules and
// deletes modules and sites through the registered delete handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using Mono.Data.Sqlite;
using mojoPortal.Business;
using mojoPortal.Business.WebHelpers;
using mojoPortal.Data;
using mojoPortal.Web.Framework;

namespace mojoPortal.Data
{
    public static class HostDb
    {
        public static SqliteConnection Open()
        {
            var connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["Sqlite"].ConnectionString);
            connection.Open();
            return connection;
        }

        public static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }

        public static void Execute(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values)) command.ExecuteNonQuery();
        }

        /// <summary>Runs the host's schema, then every schema under ~/Setup, on an empty database.</summary>
        public static void CreateDatabase()
        {
            Directory.CreateDirectory(HttpRuntime.AppDomainAppPath + "App_Data");
            using (var connection = Open())
            {
                if (Convert.ToInt32(Command(connection, "SELECT count(*) FROM sqlite_master").ExecuteScalar()) > 0) return;
                var scripts = new List<string>();
                using (var reader = new StreamReader(typeof(HostDb).Assembly.GetManifestResourceStream("host.sql"))) scripts.Add(reader.ReadToEnd());
                foreach (string file in Directory.GetFiles(HttpRuntime.AppDomainAppPath + "Setup", "*.sql")) scripts.Add(File.ReadAllText(file));
                foreach (string script in scripts) Command(connection, script).ExecuteNonQuery();
            }
        }
    }
}

namespace mojoPortal.Business.WebHelpers
{
    public abstract class ContentDeleteHandlerProvider
    {
        public abstract void DeleteContent(int moduleId, Guid moduleGuid);
    }

    public abstract class SitePreDeleteHandlerProvider
    {
        public abstract void DeleteSiteContent(int siteId);
    }

    public static class DeleteHandlers
    {
        /// <summary>Creates each handler whose type name the appSetting lists (separated by ';').</summary>
        public static List<T> Load<T>(string appSettingKey)
        {
            var handlers = new List<T>();
            foreach (string typeName in (ConfigurationManager.AppSettings[appSettingKey] ?? string.Empty).Split(';'))
            {
                if (typeName.Trim().Length > 0) handlers.Add((T)Activator.CreateInstance(Type.GetType(typeName.Trim(), true)));
            }
            return handlers;
        }
    }
}

namespace mojoPortal.Business
{
    public class Module
    {
        public int ModuleId { get; set; }
        public Guid ModuleGuid { get; set; }
        public int PageId { get; set; }
        public string ModuleTitle { get; set; }
        public string FeatureName { get; set; }
        public string ControlSrc { get; set; }

        public static List<Module> GetModules(string where, object value)
        {
            var modules = new List<Module>();
            using (var connection = HostDb.Open())
            using (var reader = HostDb.Command(connection, "SELECT ModuleID, ModuleGuid, PageID, ModuleTitle, FeatureName, ControlSrc FROM mp_Modules WHERE "
                + where + " = @p0 ORDER BY ModuleID", value).ExecuteReader())
            {
                while (reader.Read())
                {
                    modules.Add(new Module { ModuleId = reader.GetInt32(0), ModuleGuid = new Guid(reader.GetString(1)), PageId = reader.GetInt32(2),
                        ModuleTitle = reader.GetString(3), FeatureName = reader.GetString(4), ControlSrc = reader.GetString(5) });
                }
            }
            return modules;
        }

        /// <summary>Lets the registered content delete handlers remove the module's content, then removes the module.</summary>
        public static void DeleteModule(int moduleId)
        {
            foreach (Module module in GetModules("ModuleID", moduleId))
            {
                foreach (var handler in DeleteHandlers.Load<ContentDeleteHandlerProvider>("ContentDeleteHandlers"))
                {
                    handler.DeleteContent(module.ModuleId, module.ModuleGuid);
                }
                HostDb.Execute("DELETE FROM mp_ModuleSettings WHERE ModuleID = @p0; DELETE FROM mp_Modules WHERE ModuleID = @p0", moduleId);
            }
        }
    }

    public static class ModuleSettings
    {
        public static Hashtable GetModuleSettings(int moduleId)
        {
            var settings = new Hashtable();
            using (var connection = HostDb.Open())
            using (var reader = HostDb.Command(connection, "SELECT SettingName, SettingValue FROM mp_ModuleSettings WHERE ModuleID = @p0", moduleId).ExecuteReader())
            {
                while (reader.Read()) settings[reader.GetString(0)] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
            }
            return settings;
        }

        public static void UpdateModuleSetting(int moduleId, string name, string value)
        {
            HostDb.Execute("INSERT OR REPLACE INTO mp_ModuleSettings (ModuleID, SettingName, SettingValue) VALUES (@p0, @p1, @p2)", moduleId, name, value);
        }
    }

    public class SiteSettings
    {
        public string SiteName { get { return "Sample site"; } }

        /// <summary>Calls every registered site pre-delete handler, then removes the site's host records.</summary>
        public static void DeleteSite(int siteId)
        {
            foreach (var handler in DeleteHandlers.Load<SitePreDeleteHandlerProvider>("SitePreDeleteHandlers"))
            {
                handler.DeleteSiteContent(siteId);
            }
            const string guids = "(SELECT ModuleGuid FROM mp_Modules WHERE SiteID = @p0)";
            HostDb.Execute("DELETE FROM mp_ContentMeta WHERE ModuleGuid IN " + guids + "; DELETE FROM mp_FriendlyUrls WHERE PageGuid IN " + guids
                + "; DELETE FROM mp_ModuleSettings WHERE ModuleID IN (SELECT ModuleID FROM mp_Modules WHERE SiteID = @p0); DELETE FROM mp_Modules WHERE SiteID = @p0", siteId);
        }
    }

    public class ContentMetaRespository
    {
        public void DeleteByModule(Guid moduleGuid)
        {
            HostDb.Execute("DELETE FROM mp_ContentMeta WHERE ModuleGuid = @p0", moduleGuid.ToString());
        }
    }

    public static class FriendlyUrl
    {
        public static void DeleteByPageGuid(Guid pageGuid)
        {
            HostDb.Execute("DELETE FROM mp_FriendlyUrls WHERE PageGuid = @p0", pageGuid.ToString());
        }
    }
}

namespace mojoPortal.Web
{
    /// <summary>Creates the database on the application's first start.</summary>
    public class HostModule : IHttpModule
    {
        static readonly object sync = new object();
        static bool started;

        public void Init(HttpApplication application)
        {
            lock (sync)
            {
                if (!started) HostDb.CreateDatabase();
                started = true;
            }
        }

        public void Dispose() { }
    }

    /// <summary>Default.aspx?pageid=N: the host's page, in the layout master, with the page's modules.</summary>
    public class HostPage : Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            MasterPageFile = "~/layout.master";
            base.OnPreInit(e);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Title = new SiteSettings().SiteName;
            Control main = Master.FindControl("main");
            foreach (Module module in Module.GetModules("PageID", WebUtils.ParseInt32FromQueryString("pageid", 1)))
            {
                var control = (SiteModuleControl)LoadControl("~/" + module.ControlSrc);
                control.ModuleId = module.ModuleId;
                control.ModuleConfiguration = module;
                control.Settings = ModuleSettings.GetModuleSettings(module.ModuleId);
                main.Controls.Add(control);
            }
        }
    }

    /// <summary>HostAdmin.ashx, posted: deletemodule=ID, deletesite=ID, or mid=ID&amp;setting=NAME&amp;value=VALUE.</summary>
    public class HostAdminHandler : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            var form = context.Request.Form;
            if (form["deletemodule"] != null) Module.DeleteModule(int.Parse(form["deletemodule"]));
            else if (form["deletesite"] != null) SiteSettings.DeleteSite(int.Parse(form["deletesite"]));
            else ModuleSettings.UpdateModuleSetting(int.Parse(form["mid"]), form["setting"], form["value"]);
            context.Response.ContentType = "text/plain";
            context.Response.Write("OK");
        }
    }
}
