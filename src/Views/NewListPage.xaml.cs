/*
 * Xamarin.Forms page code-behind that clears the bound view model's busy flag whenever a list item
 * appears.
 */
using NewsChannels.ViewModels;
using Xamarin.Forms;

namespace NewsChannels.Views
{
    public partial class NewListPage : ContentPage
    {
        public NewListPage()
        {
            InitializeComponent();
        }

        private void NewsFeedList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The cast throws unless BindingContext is a NewListPageViewModel or null; null then
            // fails on the next line.
            var viewModel = (NewListPageViewModel)BindingContext;
            viewModel.IsBusy = false;
        }
    }
}
