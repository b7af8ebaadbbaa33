/*
 * Checks the two brand configurations, PublicConfig and MirovexConfig, through the IClientConfig
 * and IColorConfig interfaces. It also checks that every Mirovex localized string resolves through
 * that brand's resource manager.
 */
using System.Linq;
using System.Reflection;
using Dalbevo.Base.Infrastructure.Config;
using Dalbevo.Mirovex;
using Dalbevo.Mirovex.Localization;
using Dalbevo.Public;
using Xunit;

namespace Dalbevo.Tests
{
    public class BrandTests
    {
        [Fact]
        public void BothConfigsServeTheClientConfig()
        {
            IClientConfig pub = new PublicConfig(), mirovex = new MirovexConfig();
            Assert.Equal(("Dalbevo", AlbumUpgradePermission.PublicUsersAndFriends, false), (pub.BrandingTag, pub.RemoveAlbumWatermarkPermission, pub.EnableMobileEngagement));
            Assert.Equal(("TierparkMomente", AlbumUpgradePermission.Restricted, AlbumUpgradePermission.Disabled), (mirovex.BrandingTag, mirovex.RemoveAlbumWatermarkPermission, mirovex.ChangeAlbumDownloadQualityPermission));
            // Only the Mirovex brand has an empty Android RSA key; the public brand's must be
            // non-empty.
            Assert.Equal("", mirovex.AndroidRsaPublicKey);
            Assert.NotEmpty(pub.AndroidRsaPublicKey);
            // The public brand supplies no resource manager of its own; only Mirovex does, as used
            // at 281.
            Assert.Null(pub.GetResourceManager());
            // Both brands must return equal push sender ids.
            Assert.Equal(PublicConfig.GetAndroidPushSenderIds(), MirovexConfig.GetAndroidPushSenderIds());
        }

        [Fact]
        public void MirovexColorsComeFromHex()
        {
            IColorConfig colors = new MirovexColorConfig();
            Assert.Equal("#FFE20000", colors.PrimaryAppColor.ToHex());
            // An alpha of 179 out of 255 is about 0.702, compared to 3 decimal places; the red
            // channel is at full value 1.
            Assert.Equal(179 / 255.0, colors.LightTransColor.A, 3);
            Assert.Equal(1, colors.LightTransColor.R);
        }

        [Fact]
        public void EveryMirovexTextResolves()
        {
            var manager = new MirovexConfig().GetResourceManager();
            // Counts only public static string properties of the resources class, so adding or
            // removing a text changes the expected 24.
            var keys = typeof(MirovexLocalizations).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToList();
            Assert.Equal(24, keys.Count);
            foreach (var key in keys)
            {
                Assert.False(string.IsNullOrEmpty(manager.GetString(key.Name)), key.Name);
                // Each property must return exactly what the resource manager gives for its own
                // name.
                Assert.Equal(manager.GetString(key.Name), key.GetValue(null));
            }
        }
    }
}
