/*
 * Shows and edits the article limit and the on-launch refresh flag, both stored in Preferences,
 * and offers a reset of the feeds. The stored values are loaded on each navigation to the page;
 * isInitiaized keeps that first load from writing back or broadcasting. Changing the refresh flag
 * stores it and sends "UpdateSettings", which the home menu uses to reread the preference. A
 * confirmed reset calls ResetUrlsGroups and sends "UpdateFeeds" with an empty section name.
 */
using NewsChannels.Managers.Interfaces;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Becomes true only after OnNavigatedTo has loaded the stored values.
        /// </summary>
        private bool isInitiaized;

        private readonly IRssFeedsManager rssFeedsManager;

        private string articleLimit;

        public string ArticleLimit
        {
            get
            {
                return articleLimit;
            }

            set
            {
                SetProperty(ref articleLimit, value);
            }
        }


        private bool isOnLaunchRefresh;

        public bool IsOnLaunchRefresh
        {
            get
            {
                return isOnLaunchRefresh;
            }

            set
            {
                // Writes and broadcasts only on a real change after loading; the assignment in
                // OnNavigatedTo happens while isInitiaized is still false.
                if (SetProperty(ref isOnLaunchRefresh, value) && this.isInitiaized)
                {
                    Preferences.Set("isOnLaunchRefresh", value);
                    // The payload is not read by the home menu's subscriber, which only rereads
                    // the preference.
                    MessagingCenter.Send<string, string>("App", "UpdateSettings", "hello");
                }

            }
        }


        public ICommand ResetFeeds { get; private set; }
        public ICommand ArticleLilitCommand { get; private set; }


        public SettingsPageViewModel(INavigationService navigationService, IRssFeedsManager rssFeedsManager) : base(navigationService)
        {
            this.ResetFeeds = new Command(DisplayActions);
            this.ArticleLilitCommand = new Command(ManagerArticleLimit);
            this.rssFeedsManager = rssFeedsManager;
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Read as the int that ManagerArticleLimit stores, and held as text. Defaults to 60
            // when nothing is stored.
            this.ArticleLimit = Preferences.Get("articleLimite", 60).ToString();

            this.IsOnLaunchRefresh = Preferences.Get("isOnLaunchRefresh", true);

            this.isInitiaized = true;
        }


        private async void ManagerArticleLimit(object obj)
        {
            // The option labels must match the comparisons below; "Cancel", or a dismissal that
            // gives null, matches none, so nothing is stored.
            var action = await AppMainPage.DisplayActionSheet("Article limit", "Cancel", null,new string[] {"60", "100", "125" });

            if(action == "Cancel")
            {
                return;
            }

            if (action == "60")
            {
                Preferences.Set("articleLimite", 60);
                ArticleLimit = "60";
            }
            else if (action == "100")
            {
                Preferences.Set("articleLimite", 100);
                ArticleLimit = "100";
            }
            // The three labels are distinct, so at most one of these branches runs even though
            // this test is not chained with else.
            if(action == "125")
            {
                Preferences.Set("articleLimite", 125);
                ArticleLimit = "125";
            }
        }

        private async void DisplayActions(object obj)
        {

            // DisplayAlert returns true only when "Yes" is tapped.
            var action = await AppMainPage.DisplayAlert("Attention!", "By doing this action you will lose your custom feeds. You would like to continue ? ", "Yes","No");

            if(action == true)
            {
                this.rssFeedsManager.ResetUrlsGroups();
                // The empty section name makes the home menu's Populate rebuild all of its groups.
                MessagingCenter.Send<string, string>("App", "UpdateFeeds", "");
            }
            else
            {
                return;
            }


        }
    }
}
