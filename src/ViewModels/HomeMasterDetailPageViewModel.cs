/*
 * Builds the side menu of feed groups and opens the article list for the chosen feed. On the first
 * navigation to the page it populates the groups by fetching every added feed through the feeds
 * manager, then on the main thread selects the first feed of the first group, marks itself
 * initialized and navigates to it. After that, each new SelectedItem navigates at once. Messages
 * on "UpdateFeeds" repopulate either all groups (empty section name) or only the group that holds
 * the named section, and "UpdateSettings" rereads the local-load preference. IsIntialized gates
 * both the navigation on selection and NavigateCommand's can-execute.
 */
using NewsChannels.Managers.Interfaces;
using NewsChannels.Models;
using NewsChannels.Views;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class HomeMasterDetailPageViewModel : ViewModelBase
    {
        private readonly IRssFeedsManager rssFeedsManager;

        /// <summary>
        /// Passed as the last SetFeeds argument for every feed fetched here; read from the
        /// "isOnLaunchRefresh" preference, which defaults to true.
        /// </summary>
        private bool fromLocal;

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

                // SetProperty raises only when the reference changes; this extra raise fires every
                // time, so bindings also refresh when the same list is assigned again.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RssLinkViewModels)));
            }
        }

        private bool isIntialized;

        public bool IsIntialized
        {
            get
            {
                return isIntialized;
            }

            set
            {
                SetProperty(ref isIntialized, value);
            }
        }


        private IEnumerable<RssUrlModel> masterPageItems;

        public IEnumerable<RssUrlModel> MasterPageItems
        {
            get
            {
                return masterPageItems;
            }

            set
            {
                SetProperty(ref masterPageItems, value);
            }
        }

        private RssUrlModel selectedItem;

        public RssUrlModel SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {


                // Navigates only on a real change and only once initialized. The assignment made
                // in OnNavigatedTo's continuation happens before IsIntialized is set, so it does
                // not navigate by itself; the continuation then runs NavigateCommand explicitly.
                if (SetProperty(ref selectedItem, value) && IsIntialized)
                {
                    NavigateCommand.Execute(null);
                }
            }
        }
        public ICommand NavigateCommand { get; private set; }
        public ICommand AddFeedCommand { get; private set; }
        public ICommand HeaderClickCommand { get; private set; }
        public ICommand NavigateToSettingsCommand { get; private set; }

        public HomeMasterDetailPageViewModel(INavigationService navigationService, IRssFeedsManager rssFeedsManager) : base(navigationService)
        {
            // With a null argument the command navigates to the current SelectedItem; with a feed
            // argument it first makes that feed the selection.
            this.NavigateCommand = new DelegateCommand<RssUrlModel>(item =>
            {

                if (item != null)
                {
                    this.SelectedItem = item;
                }

                this.Navigate(SelectedItem.SectionName);

            }, item => this.IsIntialized);

            this.HeaderClickCommand = new Command<RssLinkViewModel>((item) =>
            {
                ExecuteHeaderClickCommand(item);
            });

            this.AddFeedCommand = new Command(AddFeed);

            this.rssFeedsManager = rssFeedsManager;

            this.NavigateToSettingsCommand = new Command(() =>
            {
                this.NavigationService.NavigateAsync("NavigationPage/SettingsPage");
            });

            // Subscriptions are made once per instance, in the constructor, so updates sent from
            // other pages reach this menu while it exists.
            this.AddEvent();

        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);


        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reread on every navigation to the page, so a changed setting applies to later
            // fetches.
            this.FromLocal = Preferences.Get("isOnLaunchRefresh", true);

            base.OnNavigatedTo(parameters);

            // The guard takes effect only after the continuation has set IsIntialized, so a second
            // navigation before Populate completes starts another population.
            if (!this.IsIntialized)
            {
                // ContinueWith runs once Populate has finished, whether or not it faulted, and
                // hands the selection and the navigation to the main thread.
                this.Populate().ContinueWith((tesk) => Device.BeginInvokeOnMainThread(() =>
                {
                    // Null propagation means no groups, or a first group with no feeds, leaves
                    // SelectedItem null, and no navigation follows.
                    this.SelectedItem = this.RssLinkViewModels?.FirstOrDefault()?.RssUrlModels?.FirstOrDefault();
                    this.IsIntialized = true;

                    if (this.SelectedItem != null)
                    {
                        this.NavigateCommand.Execute(null);
                    }
                }));

            }

        }


        /// <summary>
        /// targetName is not used; the list page receives the whole SelectedItem under the
        /// "selectedItem" key, which NewListPageViewModel.Initialize reads.
        /// </summary>
        public async void Navigate(string targetName)
        {
            var navigationParameter = new NavigationParameters
            {
                { "selectedItem", SelectedItem }
            };

            await this.NavigationService.NavigateAsync("NavigationPage/NewListPage", navigationParameter);
        }

        private void AddFeed(object obj)
        {
            NavigationService.NavigateAsync("NavigationPage/ManageFeedsPage");
        }


        /// <summary>
        /// An empty toBeUpdated rebuilds the whole list; a section name refreshes only the group
        /// holding that section. Both branches work from groups ordered by GroupName.
        /// </summary>
        private async Task Populate(string toBeUpdated = "")
        {
            var groups = this.rssFeedsManager.GetFeedGroups().OrderBy(g => g.GroupName);

            var tempCollection = new List<RssLinkViewModel>();

            if (string.IsNullOrEmpty(toBeUpdated))
            {
                foreach (var item in groups)
                {
                    // Groups with no added feeds are left out of the menu.
                    if (item.RssUrlModels.Any(x => !x.IsNotAdded))
                    {
                        // Feeds within one group are fetched concurrently, while groups are
                        // handled one after another; each feed's ItemsCount becomes the number of
                        // items SetFeeds returned.
                        await Task.WhenAll(item.RssUrlModels.Where(x => !x.IsNotAdded)
                            .Select(async el =>
                            {
                                var rssCollection = await rssFeedsManager.SetFeeds(el.Url, el.SectionName, this.HasNetworkAccess, this.FromLocal);
                                el.ItemsCount = rssCollection.Count();
                            }));

                        tempCollection.Add(new RssLinkViewModel
                        {
                            RssUrlModels = new ObservableCollection<RssUrlModel>(item.RssUrlModels.Where(x => !x.IsNotAdded).ToList()),
                            GroupName = item.GroupName,
                            Expanded = item.Expanded,
                            LogoIcon = item.LogoIcon,
                        });


                    }
                }

                this.RssLinkViewModels = tempCollection;
            }
            else
            {
                // The first group, by name order, that contains a feed with this SectionName.
                var toBeUpdatedGroup = groups.Where(x => x.RssUrlModels.Any(u => u.SectionName == toBeUpdated)).ToList().FirstOrDefault();

                if (toBeUpdatedGroup.RssUrlModels.Any(x => !x.IsNotAdded))
                {
                    // Feeds of the single group are fetched one at a time here, unlike the
                    // concurrent full rebuild.
                    foreach (var rs in toBeUpdatedGroup.RssUrlModels.Where(x => !x.IsNotAdded))
                    {
                        var rssCollection = await rssFeedsManager.SetFeeds(rs.Url, rs.SectionName, this.HasNetworkAccess, this.FromLocal);
                        rs.ItemsCount = rssCollection.Count();
                    }
                }

                // The displayed group is matched by GroupName, not by reference, because the list
                // holds view-model copies.
                var temPlist = this.RssLinkViewModels.Where(x => x.GroupName == toBeUpdatedGroup.GroupName).FirstOrDefault();

                if (temPlist != null)
                {
                    temPlist.UpdateItems(new ObservableCollection<RssUrlModel>(toBeUpdatedGroup.RssUrlModels.Where(x => !x.IsNotAdded).ToList()));

                    OnPropertyChanged(new PropertyChangedEventArgs("RssUrlModels"));

                    // A group left with no added feeds is removed. The removal goes through a new
                    // list so the setter runs and the menu rebinds; for example, a group whose one
                    // feed was removed has Count 0 and disappears.
                    if (temPlist.Count == 0)
                    {
                        tempCollection = new List<RssLinkViewModel>(RssLinkViewModels);
                        tempCollection.Remove(temPlist);

                        this.RssLinkViewModels = tempCollection;
                    }
                }
                else
                {
                    // A group not yet shown is placed before all existing groups, so it appears at
                    // the top rather than in name order.
                    tempCollection.Add(new RssLinkViewModel
                    {
                        RssUrlModels = new ObservableCollection<RssUrlModel>(toBeUpdatedGroup.RssUrlModels.Where(x => !x.IsNotAdded).ToList()),
                        GroupName = toBeUpdatedGroup.GroupName,
                        Expanded = toBeUpdatedGroup.Expanded,
                        LogoIcon = toBeUpdatedGroup.LogoIcon
                    });

                    tempCollection.AddRange(this.RssLinkViewModels);
                    this.RssLinkViewModels = tempCollection;
                }
            }


        }

        private void AddEvent()
        {
            MessagingCenter.Subscribe<string, string>("App", "UpdateFeeds", async (sender, args) =>
            {
                await this.Populate(args);
            });

            MessagingCenter.Subscribe<string, string>("App", "UpdateSettings", (sender, args) =>
            {
                this.FromLocal = Preferences.Get("isOnLaunchRefresh", true);
            });
        }


        private void ExecuteHeaderClickCommand(RssLinkViewModel item)
        {
            item.Expanded = !item.Expanded;
            // Toggling Expanded refills or clears the group's visible items; the list notification
            // then makes the menu redraw.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(RssLinkViewModels)));
        }
    }
}
