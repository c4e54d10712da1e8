/*
 * Builds translated display texts through Translator.Instance: enum descriptions, playlist titles,
 * air quality index names and pollutant labels with their units.
 */
using MibeFen.Config;
using MibeFen.Utils;
using IxriTo.XmlTypes;
using System;

namespace CalraRa.Utils
{
    public static class LangUtils
    {
        public static string GetEnumDescription(Enum enumValue)
        {
            return Translator.Instance.Translate(StringUtils.GetEnumDescription(enumValue));
        }

        public static string GetPlaylistName(IxriTo.XmlTypes.RegionData regionData, int no)
        {
            // Starts from "Playlist" plus the number and uses the configured name when a playlist
            // with that number exists; a blank name falls back to the generic title with the
            // playlist's own No. The default playlist gets " (Default)" appended, so a playlist
            // named Morning that is the default shows "Morning (Default)".
            string title = Translator.Instance.Translate("Playlist") + " " + no.ToString();

            PlaylistConfigData plCdata = regionData.GetPlaylistsByNo(no);
            if (plCdata != null)
            {
                title = string.IsNullOrEmpty(plCdata.Name) ? Translator.Instance.Translate("Playlist") + " " + plCdata.No.ToString() : plCdata.Name;
            }
            if (no == regionData.DefaultPlaylist)
            {
                title += " (" + Translator.Instance.Translate("Default") + ")";
            }

            return title;
        }

        public static string GetAirQualityIndexName(int aqIndex)
        {
            // Cases 0 to 5 match AirSensorHelper's AIR_INDEX constants; any other value, such as
            // -1 from AirIndexTrnsTo6scale, gives the empty-index text.
            string retVal = Translator.Instance.Translate("AirQualityIndexEmpty");

            switch (aqIndex)
            {
                case 0:
                    retVal = Translator.Instance.Translate("AirQualityVeryGood");
                    break;
                case 1:
                    retVal = Translator.Instance.Translate("AirQualityGood");
                    break;
                case 2:
                    retVal = Translator.Instance.Translate("AirQualityFair");
                    break;
                case 3:
                    retVal = Translator.Instance.Translate("AirQualityModerate");
                    break;
                case 4:
                    retVal = Translator.Instance.Translate("AirQualityPoor");
                    break;
                case 5:
                    retVal = Translator.Instance.Translate("AirQualityVeryPoor");
                    break;
            }

            return retVal;
        }

        public static string GetAirQualityParamName(string paramCode, bool twoLines)
        {
            // Codes are matched after trimming and upper-casing, as in AirSensorHelper. twoLines
            // puts the unit on its own line, which AirSensorHelper requests for HorizontalLayout.
            // CO alone is labelled in mg/m3; the others are in µg/m3.
            if (paramCode.Trim().ToUpper().Equals("PM10"))
            {
                return Translator.Instance.Translate("AirOualityPM10") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("PM2.5"))
            {
                return Translator.Instance.Translate("AirOualityPM25") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("SO2"))
            {
                return Translator.Instance.Translate("AirOualitySO2") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("NO2"))
            {
                return Translator.Instance.Translate("AirOualityNO2") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("CO"))
            {
                return Translator.Instance.Translate("AirOualityCO") + (twoLines ? Environment.NewLine : " ") + "(mg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("C6H6"))
            {
                return Translator.Instance.Translate("AirOualityC6H6") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }
            else if (paramCode.Trim().ToUpper().Equals("O3"))
            {
                return Translator.Instance.Translate("AirOualityO3") + (twoLines ? Environment.NewLine : " ") + "(µg/m3)";
            }

            // Unknown codes give an empty label.
            return "";
        }

    }
}
