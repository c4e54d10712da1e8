/*
 * Lookup tables of file extensions grouped by content kind, plus shared default colours, font size
 * limits and timer intervals. The extension arrays hold lower-case names with no leading dot. The
 * Is…Extension checks lowercase their input and strip dots before comparing, so callers can pass
 * Path.GetExtension results directly. The get…SupportedExt methods copy one or more arrays into a
 * new ArrayList and drop repeats, and AllKnownExtensionsFopDrop builds a distinct array from most
 * of the lists. The arrays are mutable static fields shared by every method here, so each method
 * reads whatever they hold when it is called.
 */
using System;
using System.Collections;
using System.Linq;

namespace IxriTo
{
    public static class Constants
    {
        /// <summary>
        /// Holds "wmv" and "avi" twice, so the deduplicating methods below reduce these 11 entries
        /// to 9 distinct names.
        /// </summary>
        public static string[] MediaSurfaceExtensions = { "mp4", "wmv", "avi", "m2t", "m2ts", "mkv", "wmv", "avi", "mov", "vob", "m4v" };
        public static string[] MusicSurfaceExtensions = { "mp3", "aac", "wma" , "wav"};
        public static string[] ImageSurfaceExtensions = { "jpg", "jpeg", "bmp", "png" };
        public static string[] WebBrowserExtensions = { "html", "htm", "pdf" };
        public static string[] PDFExtensions = { "pdf" };
        public static string[] PowerPointExtensions = { "pptx" };
        public static string[] XMLExtensions = { "xml" };
        public static string[] PresentationViewrrExtensions = { "xps" };
        public static string[] DocumentExtensions = { "doc", "docx", "dotx", "docm", "dotm", "rtf", "txt" };
        public static string[] TextForDayOfYearSurfaceExtensions = { "csv" };


        /// <summary>
        /// Colours are strings. The hex ones use the #AARRGGBB form with alpha FF, which is fully
        /// opaque.
        /// </summary>
        public const string DEF_BackColor = "White";
        public const string DEF_TitleColor = "#FFFF6600";
        public const string DEF_SubTitleColor = "#FFFF6600";
        public const string DEF_DivColor = "#FFFF6600";
        public const string DEF_DescColor = "#FFFCFCFC";

        public const int DEF_EDITOR_TABLE_FONT_SIZE = 11;
        public const int INTERACTIVE_MENU_SPAN = 10;

        public const int FONT_SIZE_TABLE_DEF = 50;
        public const int FONT_SIZE_MIN = 8;
        public const int FONT_SIZE_MAX = 500;

        public const int DEF_SHOW_TIME_SEC = 10;
        public const int MIN_SHOW_TIME_SEC = 1;
        public const int PLAYLIST_TIMER_MSEC = 250;
        public const int TICKER_REFRESH_TIMER_MSEC = 5000;
        public const int MAIN_WND_SLOW_TMR_MSEC = 5000;
        public const int END_LICENSE_RED_DAYS_BEF = 10;
        public const int END_SERVICEPACK_RED_DAYS_BEF = 10;
        public const int END_SERVICEPACK_WARRNING_DAYS_BEF = 30;
        public const int DEF_RSS_REFRESH_MIN = 15;


        public const double X = 100.0;

        /// <summary>
        /// Joins the media, music, image, PDF, PowerPoint, xps and document lists, and Distinct
        /// keeps the first occurrence of each name. The web browser, XML and csv lists are not
        /// included, so "html" and "csv" are absent from the result, while "pdf" is present through
        /// PDFExtensions.
        /// </summary>
        public static string[] AllKnownExtensionsFopDrop()
        {
            return (MediaSurfaceExtensions.Concat(MusicSurfaceExtensions).Concat(ImageSurfaceExtensions).Concat(PDFExtensions).Concat(PowerPointExtensions).Concat(PresentationViewrrExtensions).Concat(DocumentExtensions).Distinct().ToArray()); 
        }

        /// <summary>
        /// Copies the csv list into a new ArrayList and skips names already added, so each call
        /// returns a fresh list that callers can change without touching the array.
        /// </summary>
        public static ArrayList getTextForDayOfYearSupportedExt()
        {
            ArrayList supportedExt = new ArrayList();
            foreach (string extension in TextForDayOfYearSurfaceExtensions)
            {
                if (!supportedExt.Contains(extension))
                    supportedExt.Add(extension);
            }
            return supportedExt;
        }

        /// <summary>
        /// Each Is…Extension wrapper lowercases its input and checks it against one array through
        /// IsSurfaceExtension. A null ext throws NullReferenceException at ToLower.
        /// </summary>
        public static bool IsMediaSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), MediaSurfaceExtensions);
        }

        public static bool IsMusicSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), MusicSurfaceExtensions);
        }

        public static bool IsImageSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), ImageSurfaceExtensions);
        }

        public static bool IsPdfSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), PDFExtensions);
        }

        public static bool IsPowerPointSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), PowerPointExtensions);
        }

        public static bool IsRichTextSurfaceExtension(string ext)
        {
            return IsSurfaceExtension(ext.ToLower(), DocumentExtensions);
        }

        /// <summary>
        /// Removes every dot and lowercases before an exact comparison, so ".MP4", "mp4" and "Mp4"
        /// all match "mp4". An empty string matches nothing, because no array holds an empty entry.
        /// </summary>
        public static bool IsSurfaceExtension(string ext, string[] surfaceExtensions)
        {
            ext = ext.Replace(".", "").ToLower();
            foreach (string extSuf in surfaceExtensions)
            {
                if (extSuf.Equals(ext))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the media names without repeats, in first-seen order: 9 of the 11 entries.
        /// </summary>
        public static ArrayList getMediaSupportedExt()
        {
            ArrayList mediaExt = new ArrayList();
            foreach (string extension in MediaSurfaceExtensions)
            {
                if (!mediaExt.Contains(extension))
                    mediaExt.Add(extension);
            }
            return mediaExt;
        }

        public static ArrayList getMusicSupportedExt()
        {
            ArrayList musicExt = new ArrayList();
            foreach (string extension in MusicSurfaceExtensions)
            {
                if (!musicExt.Contains(extension))
                    musicExt.Add(extension);
            }
            return musicExt;
        }

        public static ArrayList getImageSupportedExt()
        {
            ArrayList imageExt = new ArrayList();
            foreach (string extension in ImageSurfaceExtensions)
            {
                if (!imageExt.Contains(extension))
                    imageExt.Add(extension);
            }
            return imageExt;
        }

        /// <summary>
        /// Merges the media, music, image and PDF names in that order. Each name is added once,
        /// even when it appears in more than one list or twice in one list.
        /// </summary>
        public static ArrayList getAllSupportedExt()
        {
            ArrayList allExt = new ArrayList();
            foreach (string extension in MediaSurfaceExtensions)
            {
                if (!allExt.Contains(extension))
                    allExt.Add(extension);
            }
            foreach (string extension in MusicSurfaceExtensions)
            {
                if (!allExt.Contains(extension))
                    allExt.Add(extension);
            }
            foreach (string extension in ImageSurfaceExtensions)
            {

                if (!allExt.Contains(extension))
                    allExt.Add(extension);
            }
            foreach (string extension in PDFExtensions)
            {
                if (!allExt.Contains(extension))
                    allExt.Add(extension);
            }
            // These two entries are appended after the merge, written with a leading dot and added
            // without the repeat check.
            allExt.Add(".pls");
            allExt.Add(".m3u");
            return allExt;
        }


    }
}
