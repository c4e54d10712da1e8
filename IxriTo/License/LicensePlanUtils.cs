/*
 * Decides whether a license plan allows a region type, Artnet, a ticker, a layout or a playlist
 * item type. Each check has a short form that only answers yes or no, and a form whose out
 * parameter names the lowest plan that would pass; that out value is BASIC whenever the check
 * succeeds. Plans are compared with <, so every check depends on the numeric order of LicensePlan.
 * Within each method the tests run from the highest tier down, so the first failing test reports
 * the highest plan the feature needs rather than an intermediate one that would still fail.
 */
namespace IxriTo.License
{
    public static class LicensePlanUtils
    {
        public static bool IsRegionTypeAvaliable(LicensePlan licensePlan, Enums.RegionType regionType)
        {
            return IsRegionTypeAvaliable(licensePlan, regionType, out _);
        }

        /// <summary>
        /// Only INTERACTIVE_SCREEN is restricted, to ENTERPRICE; PLAYING_IN_LOOP passes on every
        /// plan, as would any other value.
        /// </summary>
        public static bool IsRegionTypeAvaliable(LicensePlan licensePlan, Enums.RegionType regionType, out LicensePlan requiredLicensePlan)
        {
            // Preset to BASIC because the out parameter must be assigned on the success path too,
            // where no higher plan is needed.
            requiredLicensePlan = LicensePlan.BASIC;
            if (licensePlan < LicensePlan.ENTERPRICE && regionType == Enums.RegionType.INTERACTIVE_SCREEN)
            {
                requiredLicensePlan = LicensePlan.ENTERPRICE;
                return false;
            }
            return true;
        }

        public static bool IsArtnetAvaliable(LicensePlan licensePlan)
        {
            return IsArtnetAvaliable(licensePlan, out _);
        }

        /// <summary>
        /// Depends on the plan alone: PREMIUM and ENTERPRICE pass, while BASIC and ADVANCED report
        /// PREMIUM.
        /// </summary>
        public static bool IsArtnetAvaliable(LicensePlan licensePlan, out LicensePlan requiredLicensePlan)
        {
            requiredLicensePlan = LicensePlan.BASIC;
            if (licensePlan < LicensePlan.PREMIUM)
            {
                requiredLicensePlan = LicensePlan.PREMIUM;
                return false;
            }
            return true;
        }

        public static bool IsTickerAvaliable(LicensePlan licensePlan, int tickerId)
        {
            return IsTickerAvaliable(licensePlan, tickerId, out _);
        }

        /// <summary>
        /// Ticker ids of 1 and lower pass on any plan, id 2 needs ADVANCED and ids above 2 need
        /// PREMIUM.
        /// </summary>
        public static bool IsTickerAvaliable(LicensePlan licensePlan, int tickerId, out LicensePlan requiredLicensePlan)
        {
            requiredLicensePlan = LicensePlan.BASIC;
            // Tested before the ADVANCED rule. A BASIC plan with tickerId 3 matches here and
            // reports PREMIUM; with the tests the other way round it would report ADVANCED, which
            // still would not allow id 3.
            if (licensePlan < LicensePlan.PREMIUM && tickerId > 2)
            {
                requiredLicensePlan = LicensePlan.PREMIUM;
                return false;
            }
            // Reached for ids up to 2. For example, BASIC with tickerId 2 passes the first test (2
            // is not above 2) and lands here, requiring ADVANCED.
            if (licensePlan < LicensePlan.ADVANCED && tickerId > 1)
            {
                requiredLicensePlan = LicensePlan.ADVANCED;
                return false;
            }
            return true;
        }

        public static bool IsLayoutAvaliable(LicensePlan licensePlan, Enums.LayoutType layoutType)
        {
            return IsLayoutAvaliable(licensePlan, layoutType, out _);
        }

        /// <summary>
        /// Tiers follow the LayoutType numbers: ONE_REGION on any plan, 1 to 4 from ADVANCED, 5 to
        /// 11 from PREMIUM, and MULTIPLE_REGION only on ENTERPRICE.
        /// </summary>
        public static bool IsLayoutAvaliable(LicensePlan licensePlan, Enums.LayoutType layoutType, out LicensePlan requiredLicensePlan)
        {
            requiredLicensePlan = LicensePlan.BASIC;
            // Must come first. MULTIPLE_REGION (12) is also above BOTTOM_AND_CENTER_REGION, so
            // otherwise it would report only PREMIUM, or pass on a PREMIUM plan.
            if (licensePlan < LicensePlan.ENTERPRICE && layoutType == Enums.LayoutType.MULTIPLE_REGION)
            {
                requiredLicensePlan = LicensePlan.ENTERPRICE;
                return false;
            }
            // Example: an ADVANCED plan asking for LEFT_LEFT_CENTER_REGION (6) fails here since 6
            // > 4, reporting PREMIUM.
            if (licensePlan < LicensePlan.PREMIUM && layoutType > Enums.LayoutType.BOTTOM_AND_CENTER_REGION)
            {
                requiredLicensePlan = LicensePlan.PREMIUM;
                return false;
            }
            // Any layout past ONE_REGION needs at least ADVANCED; a BASIC plan asking for
            // TOP_AND_CENTER_REGION (3) ends here.
            if (licensePlan < LicensePlan.ADVANCED && layoutType > Enums.LayoutType.ONE_REGION)
            {
                requiredLicensePlan = LicensePlan.ADVANCED;
                return false;
            }
            return true;
        }

        public static bool IsItemAvaliable(LicensePlan licensePlan, Enums.PlaylistItemType itemType)
        {
            return IsItemAvaliable(licensePlan, itemType, out _);
        }

        /// <summary>
        /// Unlike the layout check, item types are matched by equality, so their numbers do not
        /// matter. Any type not named below, such as Video, Image or Text, is allowed on every
        /// plan.
        /// </summary>
        public static bool IsItemAvaliable(LicensePlan licensePlan, Enums.PlaylistItemType itemType, out LicensePlan requiredLicensePlan)
        {
            requiredLicensePlan = LicensePlan.BASIC;
            // InteractiveMenu is the only item type that needs ENTERPRICE.
            if (licensePlan < LicensePlan.ENTERPRICE && itemType == Enums.PlaylistItemType.InteractiveMenu)
            {
                requiredLicensePlan = LicensePlan.ENTERPRICE;
                return false;
            }
            // Web page, HTML widget and capture device items need PREMIUM; an ADVANCED plan asking
            // for HtmlUrl stops here.
            if (licensePlan < LicensePlan.PREMIUM && (itemType == Enums.PlaylistItemType.HtmlUrl ||
                                                      itemType == Enums.PlaylistItemType.HtmlWidget ||
                                                      itemType == Enums.PlaylistItemType.CaptureDevice))
            {
                requiredLicensePlan = LicensePlan.PREMIUM;
                return false;
            }
            // Document, weather, air quality, radio, RSS, educational, IP_Camer and YoutubeFilm
            // items need ADVANCED, so among the defined plans only BASIC fails this test.
            if (licensePlan < LicensePlan.ADVANCED && (itemType == Enums.PlaylistItemType.PdfFile ||
                                                       itemType == Enums.PlaylistItemType.PowerPointFile ||
                                                       itemType == Enums.PlaylistItemType.XpsFile ||
                                                       itemType == Enums.PlaylistItemType.Documents ||
                                                       itemType == Enums.PlaylistItemType.EducationalChannels ||
                                                       itemType == Enums.PlaylistItemType.WeatherForecast ||
                                                       itemType == Enums.PlaylistItemType.AirQuality ||
                                                       itemType == Enums.PlaylistItemType.AirQualityGios ||
                                                       itemType == Enums.PlaylistItemType.InternetRadio ||
                                                       itemType == Enums.PlaylistItemType.EducationalChannels ||
                                                       itemType == Enums.PlaylistItemType.RssChannel ||
                                                       itemType == Enums.PlaylistItemType.IP_Camer ||
                                                       itemType == Enums.PlaylistItemType.YoutubeFilm
                ))
            {
                requiredLicensePlan = LicensePlan.ADVANCED;
                return false;
            }
            return true;
        }
    }
}
