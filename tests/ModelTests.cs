/*
 * Unit checks, needing no device, of shared models and helpers: change notification, credit
 * arithmetic, join-pin parsing, the picture state hash, notification extras and account rules.
 */
using System.Collections.Generic;
using Dalbevo.SharedPortable.Forms.Helper;
using Dalbevo.SharedPortable.Forms.Models.Auth;
using Dalbevo.SharedPortable.Forms.Models.Data;
using Dalbevo.SharedPortable.Forms.Models.Notification;
using Xunit;

namespace Dalbevo.Tests
{
    public class ModelTests
    {
        [Fact]
        public void SettersNotifyOnRealChangesOnly()
        {
            var account = new AccountDataModel();
            var album = new AlbumModel();
            var names = new List<string>();
            account.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            album.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            // Each value is set twice; only the first, real change may raise PropertyChanged, so
            // two names are expected.
            account.UserName = "u";
            account.UserName = "u";
            album.NewImageCount = 3;
            album.NewImageCount = 3;
            Assert.Equal(new[] { "UserName", "NewImageCount" }, names);
        }

        [Fact]
        public void CreditHelperComputesCredits()
        {
            // Credits for these four arguments must come to 119; store.credit_500 yields 500 and
            // an id like coins yields 0.
            Assert.Equal(119, CreditHelper.CalculateCreditsForDays(33, 100, 20, 3));
            Assert.Equal(500, CreditHelper.GetCreditsForProduct("store.credit_500"));
            Assert.Equal(0, CreditHelper.GetCreditsForProduct("coins"));
        }

        [Fact]
        public void ShareHelperFindsGoAndGlPins()
        {
            // The pin follows a go/ or gl/ segment; a trailing slash, the gl/12345 case and null
            // all give an empty string, not null.
            Assert.Equal("123abc", ShareHelper.GetJoinPin("http://go/123abc"));
            Assert.Equal("123abc", ShareHelper.GetJoinPin("http://gl/123abc"));
            Assert.Equal("", ShareHelper.GetJoinPin("http://go/123abc/"));
            Assert.Equal("", ShareHelper.GetJoinPin("http://gl/12345"));
            Assert.Equal("", ShareHelper.GetJoinPin(null));
        }

        [Fact]
        public void PictureStateHashUsesFlagsAndWatermarkLength()
        {
            var state = new PictureStateModel { IsGrayedOut = true, GrayedOutReason = "old", HasWatermark = true, WatermarkText = "Sample Park!" };
            // Sample Park! has 12 characters, which shows as the fourth field beside the
            // grayed-out and watermark flags; a null watermark text counts as length 0.
            Assert.Equal("0-1-1-12-0", state.CreateStateHash());
            Assert.Equal("0-0-0-0-0", new PictureStateModel().CreateStateHash());
            Assert.Equal("0-0-1-0-0", new PictureStateModel { HasWatermark = true, WatermarkText = null }.CreateStateHash());
        }

        [Fact]
        public void NotificationExtrasMatchIgnoringCase()
        {
            // The key is upper case yet matches Mailto; a missing extra reads as an empty string,
            // and a model without extras has none.
            var model = new NotificationModel { MessageExtra = new Dictionary<string, string> { { "MAILTO", "a@b.example" } } };
            Assert.True(model.HasExtraEmail);
            Assert.False(model.HasExtraWebsite);
            Assert.Equal("a@b.example", model.GetExtraValue(NotificationMessageExtraType.Mailto));
            Assert.Equal("", model.GetExtraValue(NotificationMessageExtraType.Phonenumber));
            Assert.False(new NotificationModel().HasExtraPhonenumber);
        }

        [Fact]
        public void AccountEmptinessAndMasterLogin()
        {
            var account = new AccountDataModel { UserName = "u" };
            // A user name alone still counts as empty, but an email does not; a lite user forces
            // the master login only once HasMasterUser is also set.
            Assert.True(account.IsEmpty());
            account.Email = "u@x.example";
            Assert.False(account.IsEmpty());
            account.IsLiteUser = true;
            Assert.False(account.ForceMasterLogin());
            account.HasMasterUser = true;
            Assert.True(account.ForceMasterLogin());
        }
    }
}
