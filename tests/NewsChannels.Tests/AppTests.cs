using NewsChannels.Host;
using Prism;
using Prism.Navigation;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace NewsChannels.Tests
{
    /// <summary>
    /// The jobs of the app, each started as the host starts it and tapped as a user would.
    /// </summary>
    public sealed class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own server and port.
        /// </summary>
        private readonly FeedServer server = new FeedServer();
        private readonly string alpha, delta, gamma;

        public AppTests()
        {
            // a2 is the newer item and the only one with an image; a1 shows the no-image icon.
            alpha = server.Put("alpha", TestData.Rss(("a1", "Alpha one", "Mon, 07 Dec 2026 08:00:00 GMT", null), ("a2", "Alpha two", "Tue, 08 Dec 2026 08:00:00 GMT", "http://example.org/a2.jpg")));
            delta = server.Put("delta", TestData.Atom(("d1", "Delta one", "2026-12-01T10:00:00Z")));
            gamma = server.Put("gamma", TestData.Rss(("g1", "Gamma one", "Mon, 07 Dec 2026 08:00:00 GMT", null)));
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// Started, and the first feed's article list open.
        /// </summary>
        private RunningApp StartWithLocalFeeds()
        {
            // Beta uses Alpha's URL, so once added it lists Alpha's two articles.
            var app = RunningApp.Start(true,
                RunningApp.Group("Local", ("Alpha", alpha, true), ("Delta", delta, true), ("Beta", alpha, false)),
                RunningApp.Group("Other", ("Gamma", gamma, false)));
            // Alpha two comes first: 8 December is later than 7 December.
            app.Shows("== Alpha", "Alpha two");
            return app;
        }

        /// <summary>
        /// Manage feeds, its add action, and the way chosen.
        /// </summary>
        private static void AddFeedFrom(RunningApp app, string source)
        {
            app.Tap("Manage feeds");
            app.Tap("Add feed");
            app.Dialog<ActionSheetArguments>().SetResult(source);
        }

        private static void ChooseArticleLimit(RunningApp app, string limit)
        {
            app.Tap("Manage settings");
            app.Tap("Article limit by topic");
            app.Dialog<ActionSheetArguments>().SetResult(limit);
        }

        [Fact]
        public void Start_ShowsTheDefaultGroupsAndOpensTheFirstFeed()
        {
            var app = RunningApp.Start(true);

            var screen = app.Shows("[1] Movies  (collapseIcon.png)", "] News  (collapseIcon.png)", "] Sports  (collapseIcon.png)", "Joblo", "== Feedburner");
            Assert.DoesNotContain("Technologies", screen);
        }

        [Fact]
        public void Menu_OpensAFeedAndCollapsesAGroup()
        {
            var app = StartWithLocalFeeds();
            // The number after a feed is its article count.
            app.Shows("Alpha  2", "Delta  1", "== Alpha");

            app.Tap("Delta");
            app.Shows("== Delta", "Delta one");
            app.Tap("Local");
            // collapseIcon marks an expanded group and expandIcon a collapsed one.
            Assert.DoesNotContain("Alpha  2", app.Shows("Local  (expandIcon.png)"));
            app.Tap("Local");
            app.Shows("Local  (collapseIcon.png)", "Alpha  2");
        }

        [Fact]
        public void ArticleList_ShowsTheArticlesAndMergesThemOnRefresh()
        {
            var app = StartWithLocalFeeds();
            // The date shows month first: Tue, 08 Dec 2026 becomes 12/08/2026.
            app.Shows("(http://example.org/a2.jpg)  Alpha two  About Alpha two  12/08/2026", "Ann", "(noImageIcon.png)  Alpha one");

            // The served feed now holds only a3, yet a1 and a2 must stay in the list.
            server.Put("alpha", TestData.Rss(("a3", "Alpha three", "Wed, 09 Dec 2026 08:00:00 GMT", null)));
            app.Tap("(pull to refresh)");

            var screen = app.Shows("Alpha three");
            Assert.True(screen.IndexOf("Alpha three") < screen.IndexOf("Alpha two") && screen.Contains("Alpha one"));

            // Opened by name without a feed, the list refreshes to nothing.
            new PageNavigationService((PrismApplication)Application.Current, Application.Current.MainPage).NavigateAsync("NavigationPage/NewListPage");
            app.Shows("== NewListPage");
            app.Tap("(pull to refresh)");
            app.Shows("== NewListPage", "(pull to refresh)");
        }

        [Fact]
        public void Article_OpensItsDetailsThenItsWebPage()
        {
            var app = StartWithLocalFeeds();

            app.Tap("Alpha two");
            app.Shows("== DetailsPage", "Alpha two", "Ann", "About Alpha two");
            app.Tap("Open the article");
            app.Shows("== ViewWebPage", "(web page http://example.org/a2)");
        }

        [Fact]
        public void ManageFeeds_ListsTheAddedFeedsAndOffersTwoWaysToAdd()
        {
            var app = StartWithLocalFeeds();

            app.Tap("Manage feeds");
            var screen = app.Shows("== Manage Feeds", "  Local", "Delta");
            // Other holds only Gamma, which is not added at start.
            Assert.DoesNotContain("Other", screen);
            app.Tap("Add feed");
            var sheet = app.Dialog<ActionSheetArguments>();
            Assert.Equal(new[] { "Our recommendations", "Custom RSS link" }, sheet.Buttons);
            sheet.SetResult("Cancel");

            // Dismissed without a choice: no prompt comes before the next sheet.
            app.Tap("Add feed");
            // A null result is a dismissed sheet.
            app.Dialog<ActionSheetArguments>().SetResult(null);
            app.Tap("Add feed");
            Assert.IsType<ActionSheetArguments>(app.Dialog<object>()).SetResult("Cancel");
        }

        [Fact]
        public void Recommendations_AddAndRemoveFeedsInTheMenu()
        {
            var app = StartWithLocalFeeds();
            AddFeedFrom(app, "Our recommendations");
            app.Shows("== Our recommendations", "Beta  [ ]", "Gamma  [ ]");

            app.Tap("Gamma");
            var screen = app.Shows("Gamma  [x]", "Gamma  1");
            Assert.True(screen.IndexOf("Other") < screen.IndexOf("Local"));
            app.Tap("Gamma");
            app.ShowsNo("Gamma  1");
            app.Tap("Beta");
            app.Shows("Beta  [x]");

            app.Back();
            // The newline makes the match end at Beta, so a line such as Beta  [x] does not count.
            app.Shows("== Manage Feeds", "] Beta\n");
        }

        [Fact]
        public void Recommendations_AFeedAddedToAShownGroupStaysWhenTheGroupIsCollapsedAndExpanded()
        {
            var app = StartWithLocalFeeds();
            AddFeedFrom(app, "Our recommendations");
            app.Tap("Beta");
            app.Shows("Beta  2");
            app.Back();
            app.Shows("== Manage Feeds");

            app.Tap("Local");
            app.Shows("Local  (expandIcon.png)");
            app.Tap("Local");
            app.Shows("Local  (collapseIcon.png)", "Beta  2");
        }

        [Fact]
        public void CustomLink_IsCheckedThenAddedToMyFeeds()
        {
            var app = StartWithLocalFeeds();
            void Answer(params string[] answers)
            {
                AddFeedFrom(app, "Custom RSS link");
                foreach (var answer in answers)
                {
                    app.Dialog<PromptArguments>().SetResult(answer);
                }
            }

            void Refused()
            {
                var alert = app.Dialog<AlertArguments>();
                Assert.Equal("The rss link is not valid", alert.Message);
                alert.SetResult(false);
            }

            // An empty link is refused with an alert before any name is asked.
            Answer("");
            Refused();
            // A page that is not a feed is refused only after its name is given.
            Answer(server.Put("page", "<html>Not a feed</html>"), "Page");
            Refused();
            // A cancelled link prompt ends the flow with no alert.
            Answer(new string[] { null });
            Answer(gamma, "Mine");

            app.Shows("My feeds  (collapseIcon.png)", "Mine  1", "] Mine\n");
            // Checks that the cancelled prompt left no dialog behind.
            Assert.True(Platform.Dialogs.IsEmpty);
        }

        [Fact]
        public void Settings_SetTheLimitAndTheRefreshAndResetTheFeeds()
        {
            var app = StartWithLocalFeeds();
            app.Tap("Manage settings");
            app.Shows("== SettingsPage", "Refresh on launch  (on)");

            app.Tap("Article limit by topic");
            var sheet = app.Dialog<ActionSheetArguments>();
            Assert.Equal(new[] { "60", "100", "125" }, sheet.Buttons);
            sheet.SetResult("100");
            app.Shows("Article limit by topic  100");
            // The key is spelled as the app stores it; 60 is the default.
            Assert.Equal(100, Preferences.Get("articleLimite", 60));
            app.Tap("(on)");
            app.Shows("Refresh on launch  (off)");
            Assert.False(Preferences.Get("isOnLaunchRefresh", true));

            app.Tap("Reset feeds");
            app.Dialog<AlertArguments>().SetResult(true);
            app.Shows("Movies", "Feedburner", "Sports");
            app.ShowsNo("Alpha");
        }

        [Fact]
        public void Settings_ShowTheStoredLimitWhenOpenedAgain()
        {
            var app = StartWithLocalFeeds();
            ChooseArticleLimit(app, "100");
            app.Tap("Alpha");
            app.Shows("== Alpha");

            app.Tap("Manage settings");
            app.Shows("Article limit by topic  100");
        }

        [Fact]
        public void Restart_KeepsSettingsFeedsAndArticles()
        {
            var app = StartWithLocalFeeds();
            ChooseArticleLimit(app, "125");
            AddFeedFrom(app, "Custom RSS link");
            app.Dialog<PromptArguments>().SetResult(gamma);
            app.Dialog<PromptArguments>().SetResult("Mine");
            app.Shows("Mine  1");
            // With the server closed, whatever shows after restart must come from stored data.
            server.Dispose();

            app = RunningApp.Start(false);

            app.Shows("Mine  1", "Alpha  2", "Alpha two");
            Assert.Equal(125, Preferences.Get("articleLimite", 60));
        }
    }
}
