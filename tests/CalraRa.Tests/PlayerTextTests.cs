/*
 * Tests the player's text helpers: Translator look-ups and language choice, the CSV day-text
 * reader, FTP address joining, and the names LangUtils builds. Every expected value is a Polish
 * resource string. The "env" collection keeps these tests serial with other tests that share the
 * same singletons and settings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using CalraRa;
using CalraRa.Utils;
using IxriTo.Enums;
using IxriTo.XmlTypes;
using MibeFen.Config;
using MibeFen.Tests;
using Xunit;

namespace CalraRa.Tests
{
    [Collection("env")]
    public class PlayerTextTests
    {
        [Fact]
        public void TranslatorGivesTheResourceValueOrTheKey()
        {
            // These expectations assume the shared Translator is on Polish. A key with a
            // lower-case prefix such as "lbl" is stripped to "Yes". An unknown key comes back
            // unchanged, or as the given default when one is passed.
            Assert.Equal("Tak", Translator.Instance.Translate("Yes"));
            Assert.Equal("Dzień po jutrze", Translator.Instance.Translate("AfterTommorow"));
            // A lower-case prefix is dropped before the look-up.
            Assert.Equal("Tak", Translator.Instance.Translate("lblYes"));
            Assert.Equal("NoSuchKey", Translator.Instance.Translate("NoSuchKey"));
            Assert.Equal("fallback", Translator.Instance.Translate("NoSuchKey", "fallback"));
        }

        [Fact]
        public void TranslatorAppliesTheSavedPolishChoiceOnAnEnglishSystem()
        {
            // The UI culture and the saved LangCode are captured and restored in finally, so this
            // test's changes do not leak into other tests in the collection.
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            Translator.Instance.GetLang();
            string saved = RegistrySettings.LangCode;
            try
            {
                RegistrySettings.LangCode = "pl-PL";
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");
                // A new start of the player, as after a restart.
                var translator = (Translator)Activator.CreateInstance(typeof(Translator), true);
                Assert.Equal("pl-PL", translator.GetLang());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
                RegistrySettings.LangCode = saved;
            }
        }

        [Fact]
        public void CsvReaderGivesTodaysText()
        {
            string file = Path.Combine(Env.Root, "days.csv");
            DateTime today = DateTime.Today, other = today.AddDays(1);
            // The rows are a header, a row for today with no text column, a row for tomorrow, and
            // a row for today with an extra fourth field. "Dzisiaj" is expected, so the row
            // without text is passed over and the extra field is ignored.
            File.WriteAllLines(file, new[] {
                "day;month;text",
                today.Day + ";" + today.Month,
                other.Day + ";" + other.Month + ";Jutro",
                today.Day + ";" + today.Month + ";Dzisiaj;extra",
            });
            Assert.Equal("Dzisiaj", CsvReader.GetTextForToday(file));

            File.WriteAllLines(file, new[] { other.Day + ";" + other.Month + ";Jutro" });
            // When no row matches today the reader returns an empty string.
            Assert.Equal("", CsvReader.GetTextForToday(file));
        }

        [Fact]
        public void AddressFolderCombineAddsOneSlashOnlyWhenNoneIsThere()
        {
            // Both parts are trimmed, and a slash is added only when neither side has one. That is
            // why "/" joined with "/media" keeps both slashes in the last case.
            Assert.Equal("ftp://127.0.0.1/media", FtpClientTest.AddressFolderCombine(" ftp://127.0.0.1 ", " media "));
            Assert.Equal("ftp://127.0.0.1/media", FtpClientTest.AddressFolderCombine("ftp://127.0.0.1/", "media"));
            Assert.Equal("ftp://127.0.0.1/media", FtpClientTest.AddressFolderCombine("ftp://127.0.0.1", "/media"));
            Assert.Equal("ftp://127.0.0.1//media", FtpClientTest.AddressFolderCombine("ftp://127.0.0.1/", "/media"));
        }

        [Fact]
        public void LangUtilsNames()
        {
            // Indexes 0 and 5 are the two ends of the quality scale, and 6 gives the general
            // title.
            Assert.Equal("Bardzo dobry", LangUtils.GetAirQualityIndexName(0));
            Assert.Equal("Bardzo zły", LangUtils.GetAirQualityIndexName(5));
            Assert.Equal("Indeks jakości powietrza", LangUtils.GetAirQualityIndexName(6));

            // The parameter key is trimmed and matched without regard to case. true puts the unit
            // on a new line, and an unknown key gives "".
            Assert.Equal("Pył zawieszony PM2.5" + Environment.NewLine + "(µg/m3)", LangUtils.GetAirQualityParamName(" pm2.5", true));
            Assert.Equal("Tlenek węgla (mg/m3)", LangUtils.GetAirQualityParamName("co", false));
            Assert.Equal("", LangUtils.GetAirQualityParamName("XX", false));

            Assert.Equal("FadeInOutDelayed", LangUtils.GetEnumDescription(AnimationType.FADE_IN_OUT_WAIT));

            RegionData region = new RegionData(1);
            region.GetPlaylistsByNo(2).Name = "Rano";
            // A playlist that has no name of its own gets the numbered default label.
            Assert.Equal("Playlist 1 (Domyślny)", LangUtils.GetPlaylistName(region, 1));
            Assert.Equal("Rano", LangUtils.GetPlaylistName(region, 2));
        }
    }
}
