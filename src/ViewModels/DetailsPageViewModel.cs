/*
 * Shows one feed entry on a details page and lets the user open it on the web. OnNavigatedTo reads
 * the feed source, the entry and a url from the navigation parameters and copies the entry's
 * fields into bindable properties through SetProperty. NavigationToWebSiteCommand runs
 * NavigateToSiteWeb, which passes the stored feed source and the entry's Link on to ViewWebPage,
 * so it relies on OnNavigatedTo having set both first.
 */
using System;
using System.Windows.Input;
using NewsChannels.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class DetailsPageViewModel: ViewModelBase
    {
        RssUrlModel rssUrlModel;
        public RssUrlModel RssUrlModel
        {
            get { return rssUrlModel; }
            set { SetProperty(ref rssUrlModel, value); }
        }

        RssModel selectedRssItem;
        public RssModel SelectedRssItem
        {
            get { return selectedRssItem; }
            set { SetProperty(ref selectedRssItem, value); }
        }

        /// <summary>
        /// Holds the url passed in; NavigateToSiteWeb sends the entry's Link onward, not this
        /// value.
        /// </summary>
        private string _url;
    
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        string postTitle;
        public string PostTitle
        {
            get { return postTitle; }
            set { SetProperty(ref postTitle, value); }
        }

        DateTime pubDate;
        public DateTime PubDate
        {
            get { return pubDate; }
            set { SetProperty(ref pubDate, value); }
        }

        string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        string thumbnailPath;
        public string ThumbnailPath
        {
            get { return thumbnailPath; }
            set { SetProperty(ref thumbnailPath, value); }
        }

        string author;
        public string Author
        {
            get { return author; }
            set { SetProperty(ref author, value); }
        }

        public ICommand NavigationToWebSiteCommand { get; private set; }

        public DetailsPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Built once here so the page can bind to it; each execution calls NavigateToSiteWeb.
            NavigationToWebSiteCommand = new Command(NavigateToSiteWeb);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var selectedItem = parameters.GetValue<NewsChannels.Models.RssUrlModel>("selectedItem");
            var selectedRssItem = parameters.GetValue<NewsChannels.Models.RssModel>("selectedRssItem");
            var url = parameters.GetValue<string>("url");
            // When any of the three parameters is missing nothing is assigned, and the properties
            // keep their earlier values or defaults such as null and DateTime.MinValue.
            if (selectedItem != null && selectedRssItem != null && url != null)
            {
                Url = url;
                SelectedRssItem = selectedRssItem;
                RssUrlModel = selectedItem;
                ThumbnailPath = selectedRssItem.Thumbnail;
                PostTitle = selectedRssItem.Title;
                Description = selectedRssItem.Description;
                PubDate = selectedRssItem.PubDate;
                Author = selectedRssItem.Author;
            }
        }

        public void NavigateToSiteWeb()
        {
            // Navigates by the view's type name and reuses the keys selectedItem and url read in
            // OnNavigatedTo.
            NavigationService.NavigateAsync(nameof(NewsChannels.Views.ViewWebPage), new NavigationParameters()
            {
                {"selectedItem", RssUrlModel},
                {"url", SelectedRssItem.Link}
            });
        }
    }
}
