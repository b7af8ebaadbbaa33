/*
 * Tests the background agent's picture discovery. AgentWorker is built from three delegates (load
 * state, save state, query pictures) and run against synthetic picture lists. The tests check the
 * count it returns, the state it saves and the time gates that make it propose nothing. They also
 * check that notification texts are localized with the count, and which PhoneImageItem members
 * survive data-contract serialization.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Dalbevo.Base.Localization;
using Dalbevo.Base.Shared;
using Dalbevo.Base.Shared.BgAgent;
using Xunit;

namespace Dalbevo.Tests
{
    public class AgentTests
    {
        /// <summary>
        /// Gives count items with distinct paths, all dated now; the query lambda at Run ignores
        /// the from/to range it is handed, so every call returns the same list.
        /// </summary>
        static PhoneImageItem[] Pictures(int count) =>
            Enumerable.Range(0, count).Select(i => new PhoneImageItem { Filepath = $"/p{i}.jpg", Date = DateTime.Now }).ToArray();

        /// <summary>
        /// Runs one discovery with the given starting state and captures whatever the worker passes
        /// to the save delegate; saved stays null if the worker never saves.
        /// </summary>
        static int Run(AgentDataModel state, int pictures, out AgentDataModel saved)
        {
            AgentDataModel stored = null;
            var result = new AgentWorker(() => state, s => stored = s, (from, to) => Pictures(pictures)).DiscoverNewImages();
            saved = stored;
            return result;
        }

        [Fact]
        public void FirstRunWithTenOrMorePicturesSavesThem()
        {
            Assert.Equal(12, Run(null, 12, out var saved));
            Assert.Equal(12, saved.MatchingImages.Length);
            Assert.True(saved.LastNotification > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void FewPicturesOrTimeGatesGiveZero()
        {
            // Nine pictures give zero, yet a model is still saved (saved is not null) with no
            // LastNotification, so too few pictures leave no notification time behind.
            Assert.Equal(0, Run(null, 9, out var saved));
            Assert.Null(saved.LastNotification);
            // Together these lines bound the gates: a notification 17 hours ago blocks but 19
            // hours ago passes, and an album created 100 hours ago blocks but 169 hours ago
            // passes.
            Assert.Equal(0, Run(new AgentDataModel { LastNotification = DateTime.Now.AddHours(-17) }, 12, out _));
            Assert.Equal(0, Run(new AgentDataModel { LastAlbumCreated = DateTime.Now.AddHours(-100) }, 12, out _));
            Assert.Equal(12, Run(new AgentDataModel { LastNotification = DateTime.Now.AddHours(-19), LastAlbumCreated = DateTime.Now.AddHours(-169) }, 12, out _));
        }

        [Fact]
        public void NotificationValuesAreLocalizedWithTheCount()
        {
            // All three delegates are null here; the assertion at 95 expects DiscoverNewImages to
            // return 0 rather than throw with this construction.
            var worker = new AgentWorker(null, null, null);
            var expected = new[]
            {
                (string.Format(Localizations.Agent_DiscoverTitle, 7), Localizations.Agent_DiscoverContent),
                (Localizations.Agent_DiscoverTitle_2, string.Format(Localizations.Agent_DiscoverContent_2, 7)),
                (Localizations.Agent_DiscoverTitle_3, Localizations.Agent_DiscoverContent_3),
            };
            Assert.Contains("7", expected[0].Item1);
            Assert.Contains("7", expected[1].Item2);
            Assert.Equal(0, worker.DiscoverNewImages());
            // Twenty calls, because each call may return any of the three title/content pairs;
            // every pair returned must be one of them, with 7 filled in where the text takes the
            // count.
            for (var i = 0; i < 20; i++)
            {
                worker.GetNotificationValues(7, out var title, out var content);
                Assert.Contains((title, content), expected);
            }
        }

        [Fact]
        public void PhoneImageItemKeepsDataMembersOnly()
        {
            var item = new PhoneImageItem { LocalPhoneId = 4, Filepath = "/a.jpg", Date = new DateTime(2024, 5, 1), ObjectRevision = 9, CustomValue = "x", PictureStream = new MemoryStream() };
            var serializer = new DataContractSerializer(typeof(PhoneImageItem));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, item);
            stream.Position = 0;
            var back = (PhoneImageItem)serializer.ReadObject(stream);
            // LocalPhoneId, Filepath, Date and ObjectRevision come back unchanged; CustomValue and
            // the stream are not serialized and come back null.
            Assert.Equal((4L, "/a.jpg", new DateTime(2024, 5, 1), 9), (back.LocalPhoneId, back.Filepath, back.Date, back.ObjectRevision));
            Assert.Null(back.CustomValue);
            Assert.Null(back.PictureStream);
            // Sanitize moves ObjectRevision from 9 to 1 on the read-back item.
            back.Sanitize();
            Assert.Equal(1, back.ObjectRevision);
        }
    }
}
