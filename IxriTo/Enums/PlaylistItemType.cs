/*
 * Every kind of content a playlist item can hold, numbered explicitly from 0 to 26 so that
 * appended members do not shift existing values. Some Description strings differ from member
 * names, such as Image described as Picture and HtmlUrl as Website.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum PlaylistItemType
    {
        [Description("Video")] Video = 0,
        [Description("Picture")] Image = 1,
        [Description("IPCamera")] IP_Camer = 2,
        [Description("TextAdvertisement")] Text = 3,
        [Description("TextAdWithPhoto")] ImageAndTitle = 4,
        [Description("WeatherForecast")] WeatherForecast = 5,
        [Description("HTMLWidget")] HtmlWidget = 6,
        [Description("Website")] HtmlUrl = 7,
        [Description("TextsForDayOfYear")] TextForDayOfYear = 8,
        [Description("PDFfile")] PdfFile = 9,
        [Description("AirQualityGios")] AirQualityGios = 10,
        [Description("XPSfile")] XpsFile = 11,
        /// <summary>
        /// IsItemAvaliable gates types by equality: InteractiveMenu needs ENTERPRICE; HtmlUrl,
        /// HtmlWidget and CaptureDevice need PREMIUM; a listed set needs ADVANCED. Any member not
        /// named there, including a new one, is open on BASIC.
        /// </summary>
        [Description("InteractiveMenu")] InteractiveMenu = 12,
        [Description("YoutubeVideo")] YoutubeFilm = 13,
        [Description("Schedule")] WorkSchedule = 14,
        [Description("Documents")] Documents = 15,
        [Description("ImageDouble")] ImageDouble = 16,
        [Description("InternetRadio")] InternetRadio = 17,
        [Description("CaptureDevice")] CaptureDevice = 18,
        [Description("DateAndTime")] DateAndTime = 19,
        [Description("Music")] Music = 20,
        [Description("AirQuality")] AirQuality = 21,
        [Description("Countdown")] Countdown = 22,
        [Description("RssChannel")] RssChannel = 23,
        [Description("EducationalChannels")] EducationalChannels = 24,
        [Description("RandomNumber")] RandomNumber = 25,
        [Description("PowerPoint")] PowerPointFile = 26
    }
}
