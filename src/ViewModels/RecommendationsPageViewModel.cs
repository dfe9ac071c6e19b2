/*
 * Shows every feed group with all of its feeds, added or not, and lets the user add one. Adding
 * passes the feed's section name to UpdateGroup in the feeds manager, rebuilds this list from the
 * manager's groups, then broadcasts "UpdateFeeds" so the home menu refreshes the group holding
 * that section. The list is built once, in Initialize.
 */
using NewsChannels.Managers.Interfaces;
using NewsChannels.Models;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class RecommendationsPageViewModel : ViewModelBase
    {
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RssLinkViewModels)));
            }

        }


        public ICommand HeaderClickCommand { get; private set; }

        public ICommand AddFeedCommand { get; private set; }

        private readonly IRssFeedsManager rssFeedsManager;

        public RecommendationsPageViewModel(INavigationService navigationService, IRssFeedsManager rssFeedsManager) : base(navigationService)
        {
            Title = "Our recommendations";

            this.HeaderClickCommand = new Command<RssLinkViewModel>((item) =>
            {
                ExecuteHeaderClickCommand(item);
            });

            // Populate runs after UpdateGroup so the rebuilt list reflects the manager's new state
            // before other pages are told.
            this.AddFeedCommand = new Command<RssUrlModel>((item) =>
            {
                this.rssFeedsManager.UpdateGroup(item.SectionName);

                this.Populate();
                MessagingCenter.Send<string, string>("App", "UpdateFeeds", item.SectionName);
            });

            // Assigned after the command lambdas are created; they read the field only when they
            // run, by which time it is set.
            this.rssFeedsManager = rssFeedsManager;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Populated only here, not on each navigation, so the list is rebuilt later only by
            // AddFeedCommand.
            this.Populate();
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }





        private void ExecuteHeaderClickCommand(RssLinkViewModel item)
        {
            // Only toggles the group; the Expanded setter itself refills or clears the visible
            // rows.
            item.Expanded = !item.Expanded;
        }

        /// <summary>
        /// Unlike the other lists, feeds are copied whatever their IsNotAdded flag, and groups are
        /// neither filtered nor sorted.
        /// </summary>
        private void Populate()
        {
            var groups = this.rssFeedsManager.GetFeedGroups();
            var tempCollection = new List<RssLinkViewModel>();

            foreach (var item in groups)
            {
                tempCollection.Add(new RssLinkViewModel
                {
                    RssUrlModels = new ObservableCollection<RssUrlModel>(item.RssUrlModels),
                    GroupName = item.GroupName,
                    Expanded = item.Expanded,
                    LogoIcon = item.LogoIcon,

                });
            }

            this.RssLinkViewModels = tempCollection;
        }

    }
}
