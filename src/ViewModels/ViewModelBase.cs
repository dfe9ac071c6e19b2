/*
 * Base view model for Prism navigation with change-notifying Title, IsBusy and HasNetworkAccess
 * properties. The constructor that takes a navigation service seeds HasNetworkAccess from current
 * connectivity and subscribes to the connectivity event. Destroy removes that subscription. The
 * navigation hooks are empty virtuals for subclasses to override.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NewsChannels.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, IDestructible
    {
        private bool hasNetworkAccess;

        public bool HasNetworkAccess
        {
            get => hasNetworkAccess;
            set => SetProperty(ref hasNetworkAccess, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// Reads the application's current main page on every access rather than storing it.
        /// </summary>
        public Page AppMainPage => Application.Current.MainPage;

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
            // Only full Internet access counts as true; local or constrained access reads as
            // false.
            HasNetworkAccess = Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        /// <summary>
        /// This constructor sets no navigation service and subscribes to nothing, so
        /// HasNetworkAccess stays false unless set.
        /// </summary>
        public ViewModelBase() { }

        public virtual void Initialize(INavigationParameters parameters) { }

        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }

        /// <summary>
        /// Without this, the static ConnectivityChanged event would keep a reference to the view
        /// model after the page is gone.
        /// </summary>
        public virtual void Destroy() => Xamarin.Essentials.Connectivity.ConnectivityChanged -= OnConnectivityChanged;

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                HasNetworkAccess = false;
                return;
            }
            HasNetworkAccess = true;
        }
    }
}
