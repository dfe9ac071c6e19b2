/*
 * Takes a web address and a selected RssUrlModel from Prism navigation parameters and exposes the
 * address as a bindable Url property.
 */
using NewsChannels.Models;
using Prism.Navigation;

namespace NewsChannels.ViewModels
{
    public class ViewWebPageViewModel : ViewModelBase
    {
        private string _url;
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        private RssUrlModel rssUrlModel;

        public ViewWebPageViewModel(INavigationService navigationService) : base(navigationService) { }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            rssUrlModel = parameters.GetValue<RssUrlModel>("selectedItem");
            // Setting Url raises change notification, so a bound web view loads the new address on
            // each navigation.
            Url = parameters.GetValue<string>("url");
        }
    }
}
