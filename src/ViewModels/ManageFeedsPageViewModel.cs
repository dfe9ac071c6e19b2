/*
 * Lists the user's added feeds by group and lets the user add a new feed, either from the
 * recommendations page or by typing a link and a section name. The list is rebuilt on every
 * navigation to the page, so feeds added elsewhere show on return. A successful custom add
 * broadcasts "UpdateFeeds" with the new section name, so the home menu refreshes the group holding
 * it, and then rebuilds this list.
 */
using NewsChannels.Managers.Interfaces;
using NewsChannels.Models;
using NewsChannels.Views;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class ManageFeedsPageViewModel : ViewModelBase
    {
        private readonly IRssFeedsManager rssFeedsManager;

        private IEnumerable<RssLinkViewModel> rssLinkViewModels;

        public IEnumerable<RssLinkViewModel> RssLinkViewModels
        {
            get
            {
                return rssLinkViewModels;
            }

            set
            {
                SetProperty(ref rssLinkViewModels, value);
                // Raised in addition to SetProperty's own notification, so reassigning an equal
                // list still refreshes the view.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RssLinkViewModels)));
            }
        }


        public ICommand ShowActionsCommand { get; private set; }

        public ManageFeedsPageViewModel(INavigationService navigationService, IRssFeedsManager rssFeedsManager) : base(navigationService)
        {
            this.rssFeedsManager = rssFeedsManager;

            this.ShowActionsCommand = new Command(DisplayActions);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Title = "Manage Feeds";

            // Runs each time the page is shown, including on return from the recommendations page.
            this.Populate();
        }


        /// <summary>
        /// Same filtering as the home menu, but groups keep the manager's order and no feed content
        /// is fetched.
        /// </summary>
        private void Populate()
        {
            var groups = this.rssFeedsManager.GetFeedGroups();
            var tempCollection = new List<RssLinkViewModel>();

            foreach (var item in groups)
            {
                // Only feeds not flagged IsNotAdded are listed; a group with none is skipped
                // entirely.
                if (item.RssUrlModels.Any(x => !x.IsNotAdded))
                {
                    tempCollection.Add(new RssLinkViewModel
                    {
                        RssUrlModels = new ObservableCollection<RssUrlModel>(item.RssUrlModels.Where(x => !x.IsNotAdded).ToList()),
                        GroupName = item.GroupName,
                        Expanded = item.Expanded,
                        LogoIcon = item.LogoIcon,
                    });
                }
            }

            RssLinkViewModels = tempCollection;
        }

        private async void DisplayActions()
        {

            // The sheet returns the text of the tapped button, so the comparisons below must match
            // these labels exactly. A sheet dismissed without a choice gives null, which does
            // nothing.
            var action = await AppMainPage.DisplayActionSheet("Add new feed from", "Cancel", null, "Our recommendations", "Custom RSS link");

            if (action == "Cancel")
            {
                return;
            }
            if (action == "Our recommendations")
            {
                await NavigationService.NavigateAsync("RecommendationsPage");
            }
            else if (action == "Custom RSS link")
            {

                var rssLink = await AppMainPage.DisplayPromptAsync("Custom RSS link", "Please, put a valid rss link");

                // Null means the prompt was cancelled, which ends the flow quietly; an empty entry
                // instead gets an alert.
                if (rssLink is null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(rssLink))
                {
                    await AppMainPage.DisplayAlert("Alert!", "The rss link is not valid", "Ok");
                    return;
                }

                var sectionName = await AppMainPage.DisplayPromptAsync("Custom RSS link", "Please, Put Section name");

                if (sectionName is null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sectionName))
                {
                    await AppMainPage.DisplayAlert("Alert!", "The section name is not valid", "Ok");
                    return;
                }

                // The feeds manager decides whether the link is valid; false leaves the list
                // unchanged and shows an alert.
                var isValid = await this.rssFeedsManager.AddFeed(rssLink, sectionName);

                if (!isValid)
                {
                    await AppMainPage.DisplayAlert("Alert", "The rss link is not valid", "Ok");
                }
                else
                {
                    // Sent before this page's own rebuild; the home menu handles it through its
                    // "UpdateFeeds" subscription and refreshes only the group that holds
                    // sectionName.
                    MessagingCenter.Send<string, string>("App", "UpdateFeeds", sectionName);
                    this.Populate();
                }

            }
        }

    }
}
