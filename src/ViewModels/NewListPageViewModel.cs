/*
 * Shows the articles of one feed. Initialize takes the feed passed under "selectedItem", sets the
 * title from its section name and loads its items through the feeds manager, using the local-load
 * preference. A refresh reloads the same feed with true as the last SetFeeds argument. Tapping an
 * article navigates to the details page with the feed, the article link and the article itself.
 */
using MonkeyCache;
using NewsChannels.Managers;
using Prism.Commands;
using Prism.Navigation;
using System;
using NewsChannels.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.Toolkit.Parsers.Rss;
using NewsChannels.Views;
using NewsChannels.Managers.Interfaces;

namespace NewsChannels.ViewModels
{
    public class NewListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once, in Initialize, from the "isOnLaunchRefresh" preference; used only by the
        /// first load.
        /// </summary>
        private bool fromLocal;

        private readonly IRssFeedsManager rssFeedsManager;
        private readonly IBarrel barrel;


        private RssUrlModel selectedItem;

        public bool FromLocal
        {
            get
            {
                return fromLocal;
            }

            set
            {
                SetProperty(ref fromLocal, value);
            }
        }

        public RssUrlModel SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                SetProperty(ref selectedItem, value);
            }
        }

        private RssModel selectedNewsItem;

        public RssModel SelectedNewsItem
        {
            get
            {
                return selectedNewsItem;
            }

            set
            {
                SetProperty(ref selectedNewsItem, value);
            }
        }


        private IEnumerable<RssModel> newsFeed;

        public IEnumerable<RssModel> NewsFeed
        {
            get
            {

                return newsFeed;
            }

            set
            {
                SetProperty(ref newsFeed, value);
            }
        }


        public Command ItemTappedCommand { get; private set; }
        public ICommand RefreshNewsFeedCommand { get; private set; }
        public NewListPageViewModel(INavigationService navigationService, IRssFeedsManager rssFeedsManager, IBarrel barrel)
              : base(navigationService)
        {
            this.rssFeedsManager = rssFeedsManager;
            this.barrel = barrel;

            this.ItemTappedCommand = new Command(NavigateLandingPage);
            this.RefreshNewsFeedCommand = new DelegateCommand(ExecuteRefreshNewsFeed);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            this.FromLocal = Preferences.Get("isOnLaunchRefresh", true);

            // Prism's GetValue returns null when the key is absent, which LoadContent treats as
            // nothing to show.
            var item = parameters.GetValue<RssUrlModel>("selectedItem");

            // Not awaited, so Initialize returns before the feed is loaded; IsBusy covers the
            // wait.
            this.LoadContent(item);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }


        /// <summary>
        /// Relies on SelectedNewsItem being set by the view's selection before the command runs;
        /// the feed passed on is the current selectedItem.
        /// </summary>
        public void NavigateLandingPage()
        {
            var temp = new NavigationParameters();

            temp.Add("selectedItem", selectedItem);
            temp.Add("url", SelectedNewsItem.Link);
            temp.Add("selectedRssItem", SelectedNewsItem);

            this.NavigationService.NavigateAsync("DetailsPage", temp);
        }


        private async void ExecuteRefreshNewsFeed()
        {
            this.IsBusy = true;
            // Refresh always passes true as the last SetFeeds argument, while the first load uses
            // FromLocal. A page opened without a feed has nothing to refresh.
            if (this.SelectedItem != null)
            {
                this.NewsFeed = await this.rssFeedsManager.SetFeeds(this.SelectedItem.Url, this.SelectedItem.SectionName, this.HasNetworkAccess, true);
            }
            this.IsBusy = false;
        }

        private async Task LoadContent(RssUrlModel selected)
        {
            // Set before the null check so the busy state is always cleared on both exits.
            this.IsBusy = true;

            // With no feed, the title and the article list keep their previous values.
            if (selected is null)
            {
                this.IsBusy = false;
                return;
            }

            this.Title = selected.SectionName;
            this.SelectedItem = selected;
            this.NewsFeed = await this.rssFeedsManager.SetFeeds(this.SelectedItem.Url, this.SelectedItem.SectionName, this.HasNetworkAccess, this.FromLocal);

            this.IsBusy = false;
        }
    }
}
