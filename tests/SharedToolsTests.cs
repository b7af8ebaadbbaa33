/*
 * Checks SharedTools' query, token and folder-name helpers and SimpleMessenger's delivery by
 * message type.
 */
using System.Collections.Generic;
using Dalbevo.Base.Infrastructure.Messaging;
using Dalbevo.Base.Shared;
using Xunit;

namespace Dalbevo.Tests
{
    public class SharedToolsTests
    {
        [Fact]
        public void QueryStringsAndTokensAreParsed()
        {
            // The path before ? is dropped and %20 decoded; input without ? is parsed whole, and
            // null gives an empty dictionary.
            var values = SharedTools.ParseQueryString("/apinotification?type=ImagesAdded&value=a%201");
            Assert.Equal(new Dictionary<string, string> { { "type", "ImagesAdded" }, { "value", "a 1" } }, values);
            Assert.Equal("42", SharedTools.ParseQueryString("albumid=42")["albumid"]);
            Assert.Empty(SharedTools.ParseQueryString(null));
            Assert.Equal("tok1", SharedTools.ExtractAccessToken("access_token=tok1&token_type=bearer"));
            // A fragment without access_token gives an empty string.
            Assert.Equal("", SharedTools.ExtractAccessToken("token_type=bearer"));
        }

        [Fact]
        public void AlbumNamesBecomeFolderNames()
        {
            // Colon, slash, backslash, star and question mark each become an underscore, while
            // outer spaces and the final dot are gone.
            Assert.Equal("Zoo_ Day_1_2 _x_", SharedTools.GetAlbumDownloadFolderName(" Zoo: Day/1\\2 *x?. "));
            Assert.Equal("", SharedTools.GetAlbumDownloadFolderName(null));
        }

        [Fact]
        public void MessengerDeliversToSubscribersOfTheType()
        {
            var got = new List<object>();
            SimpleMessenger.Subscribe<ActivityResultMessage>(m => got.Add(m));
            SimpleMessenger.Subscribe<string>(m => got.Add(m));
            var message = new ActivityResultMessage { RequestCode = 3 };
            SimpleMessenger.Send(message);
            // Only the ActivityResultMessage subscriber hears it; the string subscriber gets
            // nothing.
            Assert.Equal(new object[] { message }, got);
        }
    }
}
