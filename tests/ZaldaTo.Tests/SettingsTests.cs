/*
 * Checks what SetupConstants reads from productInfo.xml and what it builds from those settings. It
 * also checks that a missing setting reads as null and leaves a GetProductInfo entry in the log,
 * and that every string resource and both default images load.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;
using ZaldaTo.Resources;

namespace ZaldaTo.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreReadAndNamesBuiltFromThem()
        {
            string folder = TestEnvironment.Product(
                "<ProductName>Nav</ProductName><VersionNumber>3.1</VersionNumber>" +
                "<Background>Blue</Background><MsiBanner>Top</MsiBanner><BannerLink>http://localhost/</BannerLink>");

            Assert.Equal("3.1", SetupConstants.VersionNumber);
            // The title is the product name with the fixed Dorleren prefix in front.
            Assert.Equal("Dorleren Nav", SetupConstants.ProductTitle);
            // Background and MsiBanner hold only bare names; SetupConstants adds the Images folder
            // and .bmp.
            Assert.Equal("Images//Blue.bmp", SetupConstants.Background);
            Assert.Equal("Images//Top.bmp", SetupConstants.ui_msiBanner);
            Assert.Equal("http://localhost/", SetupConstants.bannerLink);
            Assert.True(Utilities.IsBannerLinkPresent());
            // 64-bit Mono: the 32-bit registry view and ProgramFiles(x86).
            Assert.Equal(@"SOFTWARE\Wow6432Node\Dorleren\", SetupConstants.DorlerenRegKey);
            Assert.StartsWith(folder + @"\", SetupConstants.ProgramFilesPath);
            Assert.EndsWith(@"\", SetupConstants.ProgramFilesPath);
        }

        [Fact]
        public void AMissingSettingIsNullAndLogged()
        {
            TestEnvironment.Product("<ProductName>Nav</ProductName>");
            string version = "unread";
            // version starts out not null, so the null assert passes only if the property itself
            // returned null. LogOf keeps only what this read added to the log.
            string log = TestEnvironment.LogOf(() => version = SetupConstants.VersionNumber);

            Assert.Null(version);
            Assert.Contains("GetProductInfo", log);
            Assert.Null(SetupConstants.bannerLink);
            Assert.False(Utilities.IsBannerLinkPresent());
        }

        [Fact]
        public void StringsAndImagesLoad()
        {
            // Every non-public static string property of MainFormResources must resolve, so a
            // string missing from the resources fails here.
            foreach (PropertyInfo text in typeof(MainFormResources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(property => property.PropertyType == typeof(string)))
            {
                Assert.NotNull(text.GetValue(null));
            }
            Assert.Equal("Click \"{0}\" to continue.", MainFormResources.Welcome_Next);
            Assert.Equal("\nAn error occurred while loading the MSI file.\n", MainFormResources.Error_Load_Msi);
            Assert.NotNull(Properties.Resources.backgroundDefault);
            Assert.NotNull(Properties.Resources.bannerDefault);
        }
    }
}
