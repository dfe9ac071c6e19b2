/*
 * Code-behind of a page that only loads its compiled XAML; the view model does the work.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecommendationsPage : ContentPage
    {
        public RecommendationsPage()
        {
            // Prism autowiring supplies the BindingContext.
            InitializeComponent();
        }
    }
}
