/*
 * Holds the per-module display settings for the video feature, read once from a settings Hashtable
 * in the constructor and exposed only through read-only properties. Each field starts with a
 * default (250 by 200 pixels, autostart off, no list modes, three videos) and that default is
 * passed as the fallback when its key is parsed, so a missing or unparsable entry keeps it. The
 * parameterless constructor therefore yields exactly these defaults.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using log4net;
using mojoPortal.Web.Framework;

namespace seltaTec.UI
{
    public class VideoConfiguration
    {
        
        string instanceCssClass = string.Empty;
        int width = 250;
        int height = 200;

        bool autoStart = false;
        bool clickAutoStart = false;

        bool useClickImageThumbnail = false;
        bool useDropDownList = false;
        bool useList = false;

        int numberVideo = 3;

        public VideoConfiguration() { }

        public VideoConfiguration(Hashtable settings)
        {
            LoadSettings(settings);
        }

        private void LoadSettings(Hashtable settings)
        {
            // The CSS class is copied as text only when its key is present; otherwise it stays
            // empty, which VideoModule reads as no extra class.
            if (settings.Contains("CustomCssClassSetting"))
            {
                instanceCssClass = settings["CustomCssClassSetting"].ToString();
            }

            // The current field value is handed in as the fallback, so a missing or malformed
            // WidthSetting leaves 250 in place.
            width = WebUtils.ParseInt32FromHashtable(settings,
                "WidthSetting", width);
            height = WebUtils.ParseInt32FromHashtable(settings,
                "HeightSetting", height);
            autoStart = WebUtils.ParseBoolFromHashtable(settings,
                "AutoStartSetting", autoStart);
            clickAutoStart = WebUtils.ParseBoolFromHashtable(settings,
                "ClickAutoStartSetting", clickAutoStart);
            useClickImageThumbnail = WebUtils.ParseBoolFromHashtable(settings,
                "UseClickImageThumbnailSetting", useClickImageThumbnail);
            useDropDownList = WebUtils.ParseBoolFromHashtable(settings,
                "UseDropDownListSetting", useDropDownList);
            useList = WebUtils.ParseBoolFromHashtable(settings,
                "UseListSetting", useList);
            // Passed by VideoModule as the count argument when the clip list is built.
            numberVideo = WebUtils.ParseInt32FromHashtable(settings,
                "NumberVideoSetting", numberVideo);
        }

        public string InstanceCssClass { get { return instanceCssClass; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        public bool AutoStart { get { return autoStart; } }
        public bool ClickAutoStart { get { return clickAutoStart; } }

        public bool UseClickImageThumbnail { get { return useClickImageThumbnail; } }
        public bool UseDropDownList { get { return useDropDownList; } }
        public bool UseList { get { return useList; } }

        public int NumberVideo { get { return numberVideo; } }
    }
}
