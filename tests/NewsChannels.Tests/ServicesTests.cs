using MonkeyCache;
using NewsChannels.Converters;
using NewsChannels.Managers;
using NewsChannels.Models;
using NewsChannels.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace NewsChannels.Tests
{
    /// <summary>
    /// The feeds manager over the url and feed services, as the app joins them, with a barrel on
    /// a temporary folder and feeds served on 127.0.0.1.
    /// </summary>
    public sealed class ServicesTests : IDisposable
    {
        private readonly FeedServer server = new FeedServer();
        /// <summary>
        /// A fresh folder per test, so no barrel data carries over between tests.
        /// </summary>
        private readonly Barrel barrel = new Barrel(TestData.NewFolder());
        private readonly RssFeedsManager manager;

        public ServicesTests()
        {
            var parser = new ParserService();
            manager = new RssFeedsManager(new RssUrlsService(barrel, parser), new RssService(parser, barrel));
        }

        public void Dispose() => server.Dispose();

        private static readonly (string, string, string, string) Old = ("a", "Old", "Mon, 07 Dec 2026 08:00:00 GMT", "http://example.org/a.jpg");
        private static readonly (string, string, string, string) Middle = ("b", "Middle", "Tue, 08 Dec 2026 08:00:00 +0000", null);
        /// <summary>
        /// 03:00 EST is 08:00 UTC, making New the latest of the three.
        /// </summary>
        private static readonly (string, string, string, string) New = ("c", "New", "Wed, 09 Dec 2026 03:00:00 EST", "http://example.org/c.jpg");

        [Fact]
        public async Task SetFeeds_StoresEntriesNewestFirst()
        {
            var url = server.Put("rss", TestData.Rss(Old, Middle, New));

            // Both flags true lets it fetch; either false gives the stored list, as shown below.
            var feed = (await manager.SetFeeds(url, "Test", true, true)).ToList();

            Assert.Equal(new[] { "New", "Middle", "Old" }, feed.Select(f => f.Title));
            Assert.Equal(new DateTime(2026, 12, 9, 8, 0, 0, DateTimeKind.Utc), feed[0].PubDate.ToUniversalTime());
            // Middle has no image, so it gets noImageIcon.png.
            Assert.Equal(new[] { "http://example.org/c.jpg", "noImageIcon.png", "http://example.org/a.jpg" }, feed.Select(f => f.Thumbnail));
            Assert.Equal(("http://example.org/c", "c", "Ann", "About New"), (feed[0].Link, feed[0].Guid, feed[0].Author, feed[0].Description));
            // The barrel holds the list under the given key, in the same order.
            Assert.Equal(feed.Select(f => f.Guid), barrel.Get<List<RssModel>>("Test").Select(f => f.Guid));
        }

        [Fact]
        public async Task SetFeeds_ReadsAtomEntries()
        {
            // 10:00+02:00 is 08:00 UTC on 2 December, so Second is newer.
            var url = server.Put("atom", TestData.Atom(("x", "First", "2026-12-01T10:00:00Z"), ("y", "Second", "2026-12-02T10:00:00+02:00")));

            var feed = (await manager.SetFeeds(url, "Atom", true, true)).ToList();

            Assert.Equal(new[] { "Second", "First" }, feed.Select(f => f.Title));
            Assert.Equal(new DateTime(2026, 12, 2, 8, 0, 0, DateTimeKind.Utc), feed[0].PubDate.ToUniversalTime());
            Assert.Equal(("http://example.org/y", "y", "Bob", "About Second", "http://example.org/y.jpg"),
                (feed[0].Link, feed[0].Guid, feed[0].Author, feed[0].Description, feed[0].Thumbnail));
        }

        [Fact]
        public async Task SetFeeds_AddsNewItemsAndReplacesAnItemOnlyWhenItsDateIsLater()
        {
            var url = server.Put("rss", TestData.Rss(Old, Middle));
            await manager.SetFeeds(url, "Test", true, true);
            // Same guids: a keeps its date, so the rename is ignored; b moves to 10 December and
            // is replaced; c is new.
            server.Put("rss", TestData.Rss(("a", "Old renamed", "Mon, 07 Dec 2026 08:00:00 GMT", null), ("b", "Middle updated", "Thu, 10 Dec 2026 08:00:00 GMT", null), New));

            var feed = (await manager.SetFeeds(url, "Test", true, true)).ToList();

            Assert.Equal(new[] { "Middle updated", "New", "Old" }, feed.Select(f => f.Title));
            // The kept a still has its first image, although the new a has none.
            Assert.Equal("http://example.org/a.jpg", feed[2].Thumbnail);
        }

        [Fact]
        public async Task SetFeeds_TrimsTheStoredListToTheArticleLimit()
        {
            var url = server.Put("rss", TestData.Rss(Old, Middle, New));
            // Preferences outlive the test in the shared data folder, hence the reset in finally.
            Preferences.Set("articleLimite", 2);
            try
            {
                await manager.SetFeeds(url, "Test", true, true);
            }
            finally
            {
                Preferences.Set("articleLimite", 60);
            }

            // The two newest stay.
            Assert.Equal(new[] { "New", "Middle" }, barrel.Get<List<RssModel>>("Test").Select(f => f.Title));
        }

        [Fact]
        public async Task SetFeeds_GivesTheStoredListWhenItMustNotOrCannotFetch()
        {
            var url = server.Put("rss", TestData.Rss(Old));
            await manager.SetFeeds(url, "Test", true, true);
            server.Put("rss", TestData.Rss(Old, New));

            Assert.Equal(new[] { "Old" }, (await manager.SetFeeds(url, "Test", false, true)).Select(f => f.Title));
            Assert.Equal(new[] { "Old" }, (await manager.SetFeeds(url, "Test", true, false)).Select(f => f.Title));
            // Nothing listens on a free port, so the fetch fails and the stored list comes back.
            Assert.Equal(new[] { "Old" }, (await manager.SetFeeds($"http://127.0.0.1:{TestData.FreePort()}/rss", "Test", true, true)).Select(f => f.Title));
            Assert.Equal(new[] { "Old" }, barrel.Get<List<RssModel>>("Test").Select(f => f.Title));
            // No stored list and no fetch: empty.
            Assert.Empty(await manager.SetFeeds(url, "Never fetched", false, true));
        }

        [Fact]
        public void GetFeedGroups_SeedsTheDefaultsOnFirstRunThenReadsWhatIsStored()
        {
            var groups = manager.GetFeedGroups();

            Assert.Equal(new[] { "News", "Sports", "Movies", "Technologies", "Life Style" }, groups.Select(g => g.GroupName));
            // Only these three News feeds start ticked.
            Assert.Equal(new[] { "Yahoo News", "CNN", "NY Times World" }, groups[0].RssUrlModels.Where(f => !f.IsNotAdded).Select(f => f.SectionName));

            manager.UpdateGroup("CNN World");
            Assert.False(manager.GetFeedGroups()[0].RssUrlModels.Single(f => f.SectionName == "CNN World").IsNotAdded);
        }

        [Fact]
        public async Task AddFeed_PutsServedFeedsTickedIntoTheMyFeedsGroupAfterTheDefaults()
        {
            // Added before the defaults are seeded, as after they expire: the reseed keeps it.
            Assert.True(await manager.AddFeed(server.Put("one", TestData.Rss(Old)), "One"));
            manager.GetFeedGroups();
            Assert.True(await manager.AddFeed(server.Put("two", TestData.Atom(("x", "X", "2026-12-01T10:00:00Z"))), "Two"));

            var groups = manager.GetFeedGroups();
            // Five defaults plus My feeds, which comes last.
            Assert.Equal(6, groups.Count);
            Assert.Equal("My feeds", groups[5].GroupName);
            Assert.Equal(new[] { ("One", false), ("Two", false) }, groups[5].RssUrlModels.Select(f => (f.SectionName, f.IsNotAdded)));
        }

        [Fact]
        public async Task AddFeed_RefusesALinkThatGivesNoFeed()
        {
            Assert.False(await manager.AddFeed(server.Put("page", "<html><body>Not a feed</body></html>"), "Page"));
            Assert.False(await manager.AddFeed(server.Put("empty", ""), "Empty"));
            // A refused connection also counts as no feed.
            Assert.False(await manager.AddFeed($"http://127.0.0.1:{TestData.FreePort()}/rss", "Refused"));
            Assert.False(await manager.AddFeed("", "No link"));

            // Still only the five defaults: no My feeds group was made.
            Assert.Equal(5, manager.GetFeedGroups().Count);
        }

        [Fact]
        public async Task UpdateGroup_FlipsTheTickOfTheCustomFeedBeforeADefaultOfTheSameName()
        {
            manager.GetFeedGroups();
            await manager.AddFeed(server.Put("cnn", TestData.Rss(Old)), "CNN");

            manager.UpdateGroup("CNN");

            var groups = manager.GetFeedGroups();
            // Only the My feeds CNN flipped; the News one stays ticked.
            Assert.True(groups.Single(g => g.GroupName == "My feeds").RssUrlModels[0].IsNotAdded);
            Assert.False(groups.Single(g => g.GroupName == "News").RssUrlModels.Single(f => f.SectionName == "CNN").IsNotAdded);
        }

        [Fact]
        public async Task ResetUrlsGroups_BringsBackTheDefaultsAndDropsCustomFeeds()
        {
            manager.GetFeedGroups();
            manager.UpdateGroup("Yahoo News");
            await manager.AddFeed(server.Put("one", TestData.Rss(Old)), "One");

            manager.ResetUrlsGroups();

            var groups = manager.GetFeedGroups();
            Assert.Equal(5, groups.Count);
            Assert.False(groups[0].RssUrlModels[0].IsNotAdded);
        }

        [Fact]
        public void GetItems_GivesTheSixFixedSections()
        {
            Assert.Equal(new[] { "News", "Sports", "Finance", "Movies", "Life Style", "Entertainment" }, manager.GetItems().Select(i => i.SectionName));
        }

        [Fact]
        public void BoolToImageConverter_ShowsCollapseForAnExpandedGroup()
        {
            var converter = new BoolToImageConverter();
            Assert.Equal("collapseIcon.png", converter.Convert(true, typeof(string), null, null));
            Assert.Equal("expandIcon.png", converter.Convert(false, typeof(string), null, null));
        }

        [Fact]
        public void NegateBooleanConverter_NegatesOnlyForInverse()
        {
            var converter = new NegateBooleanConverter();
            // Only the parameter Inverse negates; any other passes the value through.
            Assert.Equal(false, converter.Convert(true, typeof(bool), "Inverse", null));
            Assert.Equal(true, converter.Convert(true, typeof(bool), "Other", null));
            Assert.Equal(true, converter.ConvertBack(false, typeof(bool), "Inverse", null));
        }
    }
}
