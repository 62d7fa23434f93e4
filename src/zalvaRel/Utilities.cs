using System;
using System.Configuration;
using System.Globalization;
using System.Web.UI.WebControls;

namespace zalvaRel
{
    public static class Utilities
    {
        /// <summary>True when the extension (".mp4") is one of the '|'-separated extensions of the appSetting.</summary>
        public static bool IsValidFileExtension(string fileExtension, string appSettingKey)
        {
            string allowed = ConfigurationManager.AppSettings[appSettingKey] ?? string.Empty;
            foreach (string extension in allowed.Split('|'))
            {
                if (extension.Trim().Length > 0 && string.Equals(extension.Trim(), fileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>True when the size in KB is not over the appSetting's size in KB.</summary>
        public static bool IsValidFileSize(double fileSizeKb, string appSettingKey)
        {
            double allowedKb;
            return double.TryParse(ConfigurationManager.AppSettings[appSettingKey], NumberStyles.Float, CultureInfo.InvariantCulture, out allowedKb)
                && fileSizeKb <= allowedKb;
        }

        /// <summary>
        /// Fits width x height inside maxWidth x maxHeight keeping the ratio; leaves the resized size
        /// untouched (0) when the image fits already.
        /// </summary>
        public static void ResizeImage(ref int resizedWidth, ref int resizedHeight, int maxWidth, int maxHeight, int width, int height)
        {
            if (width <= maxWidth && height <= maxHeight) return;

            double ratio = Math.Min((double)maxWidth / width, (double)maxHeight / height);
            resizedWidth = Math.Max(1, (int)(width * ratio));
            resizedHeight = Math.Max(1, (int)(height * ratio));
        }

        /// <summary>Asks the user to confirm before the control posts back.</summary>
        public static void AddConfirmButton(WebControl control, string confirmText)
        {
            control.Attributes.Add("onclick", "if (!confirm('" + confirmText.Replace("'", "\\'") + "')) return false;");
        }
    }
}
