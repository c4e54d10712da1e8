/*
 * Calls the static helpers of the IxriTo library with fixed inputs and asserts what they return.
 * It covers hex conversion of byte arrays, the license plan gates for tickers, layouts, playlist
 * item types, Art-Net and region types, the file extension lists, and the enum description and
 * truncation helpers. The tests share no state and need no setup, so they can run in any order.
 */
using System;
using System.Linq;
using IxriTo.Enums;
using IxriTo.License;
using IxriTo.Utils;
using Xunit;

namespace IxriTo.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void HexBothWays()
        {
            // Output is upper-case with two digits per byte, so 0x00 gives "00" and 0x10 gives
            // "10", keeping the leading zero.
            Assert.Equal("00AB10FF", ByteUtils.ByteArrayToHexString(new byte[] { 0x00, 0xAB, 0x10, 0xFF }));
            // Parsing accepts mixed case: "00ab10FF" gives the same four bytes as the upper-case
            // string above.
            Assert.Equal(new byte[] { 0x00, 0xAB, 0x10, 0xFF }, ByteUtils.HexStringToByteArray("00ab10FF"));
            // An odd number of hex digits (three here) can't form whole bytes, and the call is
            // expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => ByteUtils.HexStringToByteArray("ABC"));
        }

        [Fact]
        public void PlanGatesAtEachBoundary()
        {
            // The out parameter reports the lowest plan that would allow the request: two tickers
            // are refused on BASIC, and ADVANCED is named as the plan needed.
            Assert.False(LicensePlanUtils.IsTickerAvaliable(LicensePlan.BASIC, 2, out var plan));
            Assert.Equal(LicensePlan.ADVANCED, plan);
            // One ticker is within the BASIC limit, so the overload without the out parameter
            // returns true.
            Assert.True(LicensePlanUtils.IsTickerAvaliable(LicensePlan.BASIC, 1));
            // Three tickers are beyond ADVANCED as well, so PREMIUM is reported; with the lines
            // above, this puts the limit at one ticker for BASIC and two for ADVANCED.
            Assert.False(LicensePlanUtils.IsTickerAvaliable(LicensePlan.BASIC, 3, out plan));
            Assert.Equal(LicensePlan.PREMIUM, plan);
            Assert.True(LicensePlanUtils.IsTickerAvaliable(LicensePlan.PREMIUM, 4));

            // Layouts step up one plan at a time: one region on BASIC, two-region layouts from
            // ADVANCED, the BOTTOM_LEFT_LEFT_CENTER layout from PREMIUM, and MULTIPLE_REGION
            // needing ENTERPRICE.
            Assert.True(LicensePlanUtils.IsLayoutAvaliable(LicensePlan.BASIC, LayoutType.ONE_REGION));
            Assert.False(LicensePlanUtils.IsLayoutAvaliable(LicensePlan.BASIC, LayoutType.LEFT_AND_CENTER_REGION, out plan));
            Assert.Equal(LicensePlan.ADVANCED, plan);
            Assert.True(LicensePlanUtils.IsLayoutAvaliable(LicensePlan.ADVANCED, LayoutType.BOTTOM_AND_CENTER_REGION));
            Assert.False(LicensePlanUtils.IsLayoutAvaliable(LicensePlan.ADVANCED, LayoutType.BOTTOM_LEFT_LEFT_CENTER_REGION, out plan));
            Assert.Equal(LicensePlan.PREMIUM, plan);
            Assert.False(LicensePlanUtils.IsLayoutAvaliable(LicensePlan.PREMIUM, LayoutType.MULTIPLE_REGION, out plan));
            Assert.Equal(LicensePlan.ENTERPRICE, plan);

            // Images are open to BASIC, PDF files start at ADVANCED, HTML URLs at PREMIUM, and the
            // interactive menu at ENTERPRICE.
            Assert.True(LicensePlanUtils.IsItemAvaliable(LicensePlan.BASIC, PlaylistItemType.Image));
            Assert.False(LicensePlanUtils.IsItemAvaliable(LicensePlan.BASIC, PlaylistItemType.PdfFile));
            Assert.True(LicensePlanUtils.IsItemAvaliable(LicensePlan.ADVANCED, PlaylistItemType.PdfFile));
            Assert.False(LicensePlanUtils.IsItemAvaliable(LicensePlan.ADVANCED, PlaylistItemType.HtmlUrl, out plan));
            Assert.Equal(LicensePlan.PREMIUM, plan);
            Assert.False(LicensePlanUtils.IsItemAvaliable(LicensePlan.PREMIUM, PlaylistItemType.InteractiveMenu));
            Assert.True(LicensePlanUtils.IsItemAvaliable(LicensePlan.ENTERPRICE, PlaylistItemType.InteractiveMenu));

            // Art-Net starts at PREMIUM; the interactive screen region is refused even on PREMIUM,
            // while a region playing in a loop is open to BASIC.
            Assert.False(LicensePlanUtils.IsArtnetAvaliable(LicensePlan.ADVANCED));
            Assert.True(LicensePlanUtils.IsArtnetAvaliable(LicensePlan.PREMIUM));
            Assert.False(LicensePlanUtils.IsRegionTypeAvaliable(LicensePlan.PREMIUM, RegionType.INTERACTIVE_SCREEN));
            Assert.True(LicensePlanUtils.IsRegionTypeAvaliable(LicensePlan.BASIC, RegionType.PLAYING_IN_LOOP));
        }

        [Fact]
        public void ExtensionHelpers()
        {
            // The extension checks ignore case and a missing leading dot: ".MP4", "png" and
            // ".DOCX" all match, while ".pdf" is not an image.
            Assert.True(Constants.IsMediaSurfaceExtension(".MP4"));
            Assert.True(Constants.IsImageSurfaceExtension("png"));
            Assert.False(Constants.IsImageSurfaceExtension(".pdf"));
            Assert.True(Constants.IsRichTextSurfaceExtension(".DOCX"));
            // Comparing the array length with the size of a HashSet built from the same array
            // asserts that AllKnownExtensionsFopDrop holds no duplicate.
            Assert.Equal(Constants.AllKnownExtensionsFopDrop().Length, new System.Collections.Generic.HashSet<string>(Constants.AllKnownExtensionsFopDrop()).Count);
            // Exactly nine media extensions are expected, so adding one to or removing one from
            // that list fails this line.
            Assert.Equal(9, Constants.getMediaSupportedExt().Count);
            var all = Constants.getAllSupportedExt();
            // Entries in this list differ in form: ".m3u" has a dot and "pdf" has none, and "pdf"
            // must appear exactly once.
            Assert.Contains(".m3u", all.Cast<string>());
            Assert.Single(all.Cast<string>(), e => e == "pdf");
        }

        [Fact]
        public void EnumDescriptionAndTruncate()
        {
            // GetEnumDescription gives "Picture" for Image, not the member name.
            Assert.Equal("Picture", StringUtils.GetEnumDescription(PlaylistItemType.Image));
            // Truncate keeps the first three characters and appends the suffix only when the text
            // is longer; "abc", at exactly three characters, is returned unchanged.
            Assert.Equal("abc...", StringUtils.Truncate("abcdef", 3, "..."));
            Assert.Equal("abc", StringUtils.Truncate("abc", 3, "..."));
        }
    }
}
