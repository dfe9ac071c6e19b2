/*
 * Sets up the app: RegisterTypes gives the container the cache barrel, one shared instance of each
 * feed service and the pages that can be opened by name, and OnInitialized then opens the home
 * master-detail page. RegisterTypes must run first, since that navigation looks up registered
 * pages and their view models' services.
 */
using MonkeyCache;
using NewsChannels.Managers;
using NewsChannels.Managers.Interfaces;
using NewsChannels.Services;
using NewsChannels.Services.Interfaces;
using NewsChannels.Views;
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        protected override async void OnInitialized()
        {
            // Loads App.xaml's resources before the first page is created.
            InitializeComponent();

            // Its view model loads the groups and opens the first feed's article list.
            await NavigationService.NavigateAsync(nameof(HomeMasterDetailPage));
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Barrel.Current needs ApplicationId set first, so this line must stay above the next.
            Barrel.ApplicationId = "NewsChannels";
            containerRegistry.RegisterInstance(Barrel.Current);
            containerRegistry.RegisterSingleton<IParserService, ParserService>();
            containerRegistry.RegisterSingleton<IRssService, RssService>();
            containerRegistry.RegisterSingleton<IRssUrlsService, RssUrlsService>();
            containerRegistry.RegisterSingleton<IRssFeedsManager, RssFeedsManager>();

            // A page is opened by its class name, so a page left out here cannot be navigated to;
            // NavigationPage allows names such as "NavigationPage/X".
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<HomeMasterDetailPage>();
            containerRegistry.RegisterForNavigation<NewListPage>();
            containerRegistry.RegisterForNavigation<DetailsPage>();
            containerRegistry.RegisterForNavigation<ViewWebPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<ManageFeedsPage>();
            containerRegistry.RegisterForNavigation<RecommendationsPage>();
        }
    }
}
