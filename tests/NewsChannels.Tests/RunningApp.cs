using MonkeyCache;
using NewsChannels.Host;
using NewsChannels.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace NewsChannels.Tests
{
    /// <summary>
    /// The app started through the host's platform stand-in, as the host starts it, with its
    /// screen read and tapped as the host does.
    /// </summary>
    public sealed class RunningApp
    {
        private readonly Screen screen = new Screen();

        /// <summary>
        /// With fresh data, first stores the default groups given, as if a run had left them.
        /// </summary>
        public static RunningApp Start(bool fresh, params UrlFeedGroupModel[] groups)
        {
            // The home pages of earlier tests stay subscribed under the same subscriber.
            MessagingCenter.Unsubscribe<string, string>("App", "UpdateFeeds");
            MessagingCenter.Unsubscribe<string, string>("App", "UpdateSettings");
            Platform.Dialogs.Clear();
            if (fresh)
            {
                // Barrel.Current keeps its folder: the data is emptied, again while an earlier
                // test's app still writes.
                var data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                while (Directory.Exists(data))
                {
                    try
                    {
                        Directory.Delete(data, true);
                    }
                    catch (IOException)
                    {
                    }
                }

                Barrel.ApplicationId = "NewsChannels";
                if (groups.Length > 0)
                {
                    Barrel.Current.Add("FeedGRoups", groups.ToList(), TimeSpan.FromDays(30));
                }
            }

            Platform.Start();
            return new RunningApp();
        }

        public static UrlFeedGroupModel Group(string name, params (string Name, string Url, bool Added)[] feeds) => new UrlFeedGroupModel
        {
            GroupName = name,
            Expanded = true,
            RssUrlModels = feeds.Select(f => new RssUrlModel { SectionName = f.Name, Url = f.Url, IsNotAdded = !f.Added }).ToList()
        };

        /// <summary>
        /// Waits until the screen shows every text, and gives the screen.
        /// </summary>
        public string Shows(params string[] texts) => Until(() => Render() is var shown && texts.All(shown.Contains) ? shown : null);

        public string ShowsNo(string text) => Until(() => Render() is var shown && shown.Contains(text) ? null : shown);

        /// <summary>
        /// Taps what the screen shows now, once it shows it.
        /// </summary>
        public void Tap(string name) => Until(() =>
        {
            Render();
            return screen.Tap(name) ? "" : null;
        });

        public void Back() => Screen.Back();

        public T Dialog<T>() where T : class =>
            Until(() => Platform.Dialogs.TryDequeue(out var dialog) ? (T)dialog : null);

        private string Render() => screen.Render(true);

        private T Until<T>(Func<T> found) where T : class
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(15))
            {
                var result = found();
                if (result != null)
                {
                    return result;
                }

                Thread.Sleep(50);
            }

            throw new TimeoutException("Not seen in time, on a screen of:\n" + Render());
        }
    }
}
