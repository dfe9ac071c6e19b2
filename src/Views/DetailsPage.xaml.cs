/*
 * Code-behind that only builds the page from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsPage : ContentPage
    {
        public DetailsPage()
        {
            // Prism autowiring supplies the BindingContext.
            InitializeComponent();
        }
    }
}
