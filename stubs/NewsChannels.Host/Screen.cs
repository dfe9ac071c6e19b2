// Part of the console stand-in for the platform: shows the page on screen as text, one line for
// each thing that can be tapped, numbered, and taps it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;

namespace NewsChannels.Host
{
    public class Screen
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<(string Name, Action Tap)> taps = new List<(string, Action)>();
        private bool appearing;

        /// <summary>
        /// The page on screen; with appearing, each ListView row shown raises ItemAppearing, as
        /// a renderer does.
        /// </summary>
        public string Render(bool appearing)
        {
            while (true)
            {
                try
                {
                    return Draw(appearing);
                }
                catch (Exception e) when (e is InvalidOperationException || e is ArgumentOutOfRangeException)
                {
                    // The app changed a list while it was read: read it again.
                    Thread.Sleep(50);
                }
            }
        }

        private string Draw(bool appearing)
        {
            text.Clear();
            taps.Clear();
            this.appearing = appearing;
            var page = Application.Current.MainPage;
            if (page is MasterDetailPage masterDetail)
            {
                Show(masterDetail.Master, "Menu");
                page = masterDetail.Detail;
            }

            Show(page, null);
            return text.ToString();
        }

        /// <summary>
        /// Taps the thing with this number or this exact text, the page's before the menu's;
        /// false when there is none.
        /// </summary>
        public bool Tap(string input)
        {
            var tap = int.TryParse(input, out var number) && number >= 1 && number <= taps.Count
                ? taps[number - 1]
                : taps.LastOrDefault(t => t.Name == input);
            tap.Tap?.Invoke();
            return tap.Tap != null;
        }

        /// <summary>
        /// The system back button: pops the navigation page on screen.
        /// </summary>
        public static void Back()
        {
            var page = Application.Current.MainPage;
            if (page is MasterDetailPage masterDetail)
            {
                page = masterDetail.Detail;
            }

            (page as NavigationPage)?.PopAsync();
        }

        private void Show(Page page, string title)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigationPage)
            {
                Show(navigationPage.CurrentPage, title);
                return;
            }

            text.AppendLine("== " + (title ?? page.Title ?? page.GetType().Name));
            if (page is ContentPage contentPage && contentPage.Content != null)
            {
                Show(contentPage.Content);
            }
        }

        private void Show(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            var tap = TapOf(element);
            if (tap != null)
            {
                Line(element, tap);
                NestedTaps(element);
            }
            else if (element is ListView listView)
            {
                Show(listView);
            }
            else if (element is Layout || element is ContentView || element is ScrollView)
            {
                foreach (var child in ((IElementController)element).LogicalChildren)
                {
                    Show(child);
                }
            }
            else if (Describe(element) is var described && described.Length > 0)
            {
                text.AppendLine("  " + described);
            }
        }

        /// <summary>
        /// A switch or button inside a tappable view takes its own taps, as on a phone.
        /// </summary>
        private void NestedTaps(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var tap = TapOf(child);
                if (tap != null)
                {
                    Line(child, tap, "  " + Describe(child));
                }

                NestedTaps(child);
            }
        }

        private void Show(ListView listView)
        {
            if (listView.IsPullToRefreshEnabled)
            {
                Line(listView, () => listView.SendRefreshing(), listView.IsRefreshing ? "(refreshing)" : "(pull to refresh)");
            }

            var items = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            for (var group = 0; group < items.Count; group++)
            {
                if (!listView.IsGroupingEnabled)
                {
                    Row(listView, items[group], group, -1);
                    continue;
                }

                var groupItems = items.GetGroup(group);
                if (groupItems.HeaderContent is ViewCell header)
                {
                    Show(header.View);
                }

                for (var index = 0; index < groupItems.Count; index++)
                {
                    Row(listView, groupItems[index], group, index);
                }
            }
        }

        /// <summary>
        /// A row whose view has its own tappable things shows them; any other row is tapped
        /// itself, so that SelectedItem and ItemTapped follow.
        /// </summary>
        private void Row(ListView listView, Cell cell, int group, int index)
        {
            var view = ((ViewCell)cell).View;
            if (HasTap(view))
            {
                Show(view);
            }
            else if (index < 0)
            {
                Line(view, () => listView.NotifyRowTapped(group, cell));
            }
            else
            {
                Line(view, () => listView.NotifyRowTapped(group, index, cell));
            }

            if (appearing)
            {
                // Every row is drawn, so each render that raises ItemAppearing raises it for all
                // rows, again on every render, and ItemDisappearing is never raised, whereas a
                // renderer raises these only as a row comes into view or leaves it.
                listView.SendCellAppearing(cell);
            }
        }

        /// <summary>
        /// A numbered line; the thing is also tapped by its first text.
        /// </summary>
        private void Line(Element element, Action tap, string shown = null)
        {
            shown ??= Describe(element);
            taps.Add((FirstText(element) ?? shown.Trim(), tap));
            text.AppendLine($"[{taps.Count}] {shown}");
        }

        private static string FirstText(Element element) => element switch
        {
            Label label => label.Text,
            Button button => button.Text,
            _ => ((IElementController)element).LogicalChildren.Select(FirstText).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t))
        };

        /// <summary>
        /// On a phone a disabled view takes no touches, but here a button, switch or view with a
        /// tap gesture gets a tap even when IsEnabled is false.
        /// </summary>
        private static Action TapOf(Element element)
        {
            switch (element)
            {
                case Button button:
                    return button.SendClicked;
                case Switch toggle:
                    return () => toggle.IsToggled = !toggle.IsToggled;
                case View view when !view.InputTransparent:
                    var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    return gesture == null ? null : () => gesture.SendTapped(view);
                default:
                    return null;
            }
        }

        private static bool HasTap(Element element) =>
            TapOf(element) != null || ((IElementController)element).LogicalChildren.Any(HasTap);

        /// <summary>
        /// The texts, images and states in the element, on one line.
        /// </summary>
        private static string Describe(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return "";
            }

            var own = element switch
            {
                Label label => label.Text,
                Button button => button.Text,
                Image image => $"({Source(image.Source)})",
                Switch toggle => toggle.IsToggled ? "(on)" : "(off)",
                CheckBox checkBox => checkBox.IsChecked ? "[x]" : "[ ]",
                WebView webView => $"(web page {Source(webView.Source)})",
                ActivityIndicator indicator => indicator.IsRunning ? "(loading)" : null,
                _ => null
            };
            var parts = new[] { own }.Concat(((IElementController)element).LogicalChildren.Select(Describe));
            return string.Join("  ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        private static string Source(object source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            UrlWebViewSource url => url.Url,
            _ => ""
        };
    }
}
